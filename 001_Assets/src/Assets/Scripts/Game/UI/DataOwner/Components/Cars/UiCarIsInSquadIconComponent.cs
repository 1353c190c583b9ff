/*
 * Indicator that is shown only while the owner's car component reports IsInSquad, and hidden when
 * there is no UiCarDataOwner or no CarComponent.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cars
{
    public class UiCarIsInSquadIconComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var uiCarDataOwner = DataOwner as UiCarDataOwner;
            if (uiCarDataOwner == null || uiCarDataOwner.CarComponent == null)
            {
                gameObject.Disable();
                return;
            }
            
            gameObject.SetActiveFast(uiCarDataOwner.CarComponent.IsInSquad);
        }
    }
}
