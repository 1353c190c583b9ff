/*
 * Marker component that requires an Image on its object and adds nothing.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Image))]
    public class UiBlocker : MonoBehaviour
    {
    }
}
