/*
 * Turns the object every frame to face the main camera around the vertical axis only, since the
 * height difference is zeroed.
 */
using UnityEngine;
namespace Game.Tactical.View
{
    public class Muzzle : MonoBehaviour
    {
        void Start()
        {
           
        }
        void Update()
        {
            var target = Camera.main.transform.position - transform.position;
            target.y = 0;
            transform.rotation = Quaternion.LookRotation(target);
        }
    }
}
