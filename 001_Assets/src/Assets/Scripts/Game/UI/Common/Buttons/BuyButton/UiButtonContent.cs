/*
 * Base content holder whose properties only store values. Subclasses override them to drive real
 * Text or Image components, and UiColorStyle writes through Color.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.BuyButton
{
    using UnityEngine;

    public class UiButtonContent : MonoBehaviour
    {
        public virtual string Text { get; set; }

        public virtual Color Color { get; set; }

        public virtual Sprite Icon { get; set; }
    }
}
