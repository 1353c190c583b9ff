/*
 * Shows a raid mission card's background sprite, and hides the object when there is no raid
 * mission.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.RaidMissions
{
    [RequireComponent(typeof(Image))]
    public class UiRaidMissionBackgroundComponent : UiDataOwnerComponent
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
            
            // Without a timer, a fixed sprite id is used.
            if (dataOwner.TimerComponent == null)
            {
                GetComponent<Image>().sprite = UiResourcesHelper.LoadInformantCardSprite(123);
                return;
            }
            
            // With a timer, the sprite id is (Ticks mod 10 plus the tier as an int) times 11. For
            // example, Ticks 27 and a tier value of 2 give (7 + 2) * 11 = 99.
            var img = dataOwner.TimerComponent.Ticks % 10;
            var sprite = (int) img + (int) dataOwner.RaidMissionComponent.Tier;

            GetComponent<Image>().sprite = UiResourcesHelper.LoadInformantCardSprite(sprite * 11);
        }
    }
}
