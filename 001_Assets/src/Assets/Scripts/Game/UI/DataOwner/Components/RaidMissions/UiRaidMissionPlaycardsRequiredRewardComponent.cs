/*
 * Shows how many playcard templates a raid mission requires, and hides the object when none are
 * required or there is no mission.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.RaidMissions
{
    [RequireComponent(typeof(UiLabel))]
    public class UiRaidMissionPlaycardsRequiredRewardComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiRaidMissionDataOwner;

            if (dataOwner == null || dataOwner.RaidMissionComponent == null)
            {
                gameObject.Disable();
                return;
            }

            var count = dataOwner.RaidMissionComponent.RequiredPlaycardsTemplateIds.Count;

            // The text is set before the visibility check, so a count of 0 is written but left
            // hidden.
            GetComponent<UiLabel>().Text = count.ToString();
            gameObject.SetActiveFast(count > 0);
        }
    }
}
