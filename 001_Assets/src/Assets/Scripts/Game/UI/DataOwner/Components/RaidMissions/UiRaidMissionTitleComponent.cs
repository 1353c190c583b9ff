/*
 * Writes the raid mission backstory's title into the sibling Text, and hides the object while the
 * owner has no backstory.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.RaidMissions
{
    [RequireComponent(typeof(Text))]
    public class UiRaidMissionTitleComponent : UiDataOwnerComponent
    {
        #region private methods

        public override void OnDataUpdated()
        {
            var owner = DataOwner as UiRaidMissionDataOwner;
            // This checks only the backstory, not the mission component, so a title can show
            // whenever a backstory is present.
            if (owner == null || owner.RaidMissionBackstory == null)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();
            GetComponent<Text>().text = owner.RaidMissionBackstory.Title;
        }

        #endregion private methods
    }
}
