using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo {
    /// <summary>
    /// Shown for any melee specialisation other than None; a missing owner or template hides it.
    /// </summary>
    public class UiPlaycardMeleeSpecializationDisablerComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            // A missing owner or template hides the object rather than leaving the previous card's
            // state visible.
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                gameObject.Disable();
                return;
            }

            gameObject.SetActive(playcardOwner.MeleeSpecialization != WeaponType.None);
        }
    }
}
