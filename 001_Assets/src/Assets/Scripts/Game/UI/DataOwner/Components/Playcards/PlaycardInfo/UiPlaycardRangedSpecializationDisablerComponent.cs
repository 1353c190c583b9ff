/*
 * Shows its game object only when the bound playcard owner has a template and a ranged
 * specialization other than WeaponType.None. A missing owner or template disables the object.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo {
    public class UiPlaycardRangedSpecializationDisablerComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                gameObject.Disable();
                return;
            }
            gameObject.SetActive(playcardOwner.RangedSpecialization != WeaponType.None);
        }
    }
}
