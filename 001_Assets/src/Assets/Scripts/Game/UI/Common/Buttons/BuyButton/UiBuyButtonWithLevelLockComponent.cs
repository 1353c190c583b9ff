/*
 * Buy button that can show a level requirement label instead of prices. Any UpdatePrice hides the
 * label, so it stays visible only until the next price update.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.BuyButton
{
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.UI.Common.Labels;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    [UiResource("Components/BuyButton")]
    public class UiBuyButtonWithLevelLockComponent : UiBuyButtonComponent
    {
        [SerializeField]
        private UiLabel levelRequirements;

        public override void UpdatePrice()
        {
            base.UpdatePrice();
            if (this.levelRequirements != null)
            {
                this.levelRequirements.gameObject.Disable();
            }
        }

        public void SetLevelRequirements(int level)
        {
            // RemovePrice has to come first: it runs UpdatePrice, which hides the label that is
            // then shown below.
            this.RemovePrice();

            this.levelRequirements.Text = level.ToString();
            this.levelRequirements.gameObject.Enable();
        }
    }
}
