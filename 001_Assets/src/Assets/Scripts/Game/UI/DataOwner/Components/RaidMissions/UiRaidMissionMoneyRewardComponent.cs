/*
 * Shows the raid mission's money reward in the required UiLabel. The object is re-enabled on each
 * update that has a mission and disabled when the owner or mission component is missing.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.RaidMissions
{
    [RequireComponent(typeof (UiLabel))]
    public class UiRaidMissionMoneyRewardComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiRaidMissionDataOwner;

            if (dataOwner == null || dataOwner.RaidMissionComponent == null)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();
            GetComponent<UiLabel>().Text = dataOwner.RaidMissionComponent.MoneyReward.ToString();
        }
    }
}
