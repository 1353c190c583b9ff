/*
 * Indicator that is shown only while the owner's car entity has an OccupationComponent, which this
 * code treats as the car being in a raid. It is hidden when there is no UiCarDataOwner or no
 * CarComponent.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Components.Strategy;

namespace Game.UI.DataOwner.Components.Cars
{
    public class UiCarIsInRaidIconComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var uiCarDataOwner = DataOwner as UiCarDataOwner;
            if (uiCarDataOwner == null || uiCarDataOwner.CarComponent == null)
            {
                gameObject.Disable();
                return;
            }
            var isInRaid = null != uiCarDataOwner.Entity.GetComponent<OccupationComponent>();
            gameObject.SetActiveFast(isInRaid);
        }
    }
}
