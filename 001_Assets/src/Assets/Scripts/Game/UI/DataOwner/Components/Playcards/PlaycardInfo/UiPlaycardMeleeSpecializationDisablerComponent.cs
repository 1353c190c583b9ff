/*
 * Shows its game object only when the bound owner is a playcard owner with a template whose melee
 * specialization equals WeaponType.Melee. Any other owner, or an owner without a template,
 * disables the object.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo {
    public class UiPlaycardMeleeSpecializationDisablerComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                gameObject.Disable();
                return;
            }

            gameObject.SetActive(playcardOwner.MeleeSpecialization == WeaponType.Melee);
        }
    }
}
