/*
 * Writes the raid mission's required squad power into a Text. The text is empty while the mission
 * has no timer, and the object is disabled when there is no mission.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.UI.DataOwner.Owners;

public class UiRaidMissionSquadPowerComponent : UiDataOwnerComponent
{
    public override void OnDataUpdated()
    {
        var dataOwner = DataOwner as UiRaidMissionDataOwner;

        if (dataOwner == null || dataOwner.RaidMissionComponent == null)
        {
            gameObject.Disable();
            return;
        }

        // The object stays active here; only the text is cleared.
        if (dataOwner.TimerComponent == null)
        {
            GetComponent<Text>().text = string.Empty;
            return;
        }

        var result = dataOwner.RaidMissionComponent.RequiredSquadPower.ToString();

        GetComponent<Text>().text = result;
    }
}
