/*
 * Fire activates the assigned particles object so its effect plays.
 */
using UnityEngine;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/InsecticideThrower")]
public class InsecticideThrower : MonoBehaviour 
{
	public GameObject particles;

	public void Fire()
	{
		particles.SetActive(true);
	}
}
}
