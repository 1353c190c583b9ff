/*
 * Abstract base for playcard data components that need an Image on their object.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Image))]
    public abstract class UiPlaycardWeaponTypeComponent : UiDataOwnerComponent
    {
    }
}
