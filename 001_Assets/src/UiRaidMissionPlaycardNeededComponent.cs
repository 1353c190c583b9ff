/*
 * Writes the number of playcard templates a raid mission requires into a Text. The text stays
 * empty while the mission has no timer, and the object is disabled when there is no mission.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

public class UiRaidMissionPlaycardNeededComponent : UiDataOwnerComponent
{
    public override void OnDataUpdated()
    {
        var dataOwner = DataOwner as UiRaidMissionDataOwner;

        if (dataOwner == null || dataOwner.RaidMissionComponent == null)
        {
            gameObject.Disable();
            return;
        }

        // A missing timer only clears the text; the object stays active.
        if (dataOwner.TimerComponent == null)
        {
            GetComponent<Text>().text = string.Empty;
            return;
        }

        var result = dataOwner.RaidMissionComponent.RequiredPlaycardsTemplateIds.Count.ToString();

        GetComponent<Text>().text = result;
    }
}
