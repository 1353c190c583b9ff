/*
 * Enables its game object only when the owner is a playcard owner with a template, and disables it
 * otherwise. Unlike the other playcard components shown here, it does not call base.OnDataUpdated
 * first.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards {
    public class UiPlaycardDisablerComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                gameObject.Disable();
                return;
            }
            gameObject.Enable();
        }
    }
}
