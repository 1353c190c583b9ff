/*
 * Toggles its game object from the raid mission's state for its tier. isVisible applies when the
 * mission is available or started, and its inverse applies otherwise. The object is always
 * disabled when there is no raid mission.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.RaidMissions
{
    public class UiRaidMissionGameObjectDisablerComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private bool isVisible;

        public override void OnDataUpdated()
        {
            UiRaidMissionDataOwner dataOwner = DataOwner as UiRaidMissionDataOwner;

            if (dataOwner == null || dataOwner.RaidMissionComponent == null)
            {
                gameObject.Disable();
                return;
            }

            // Only an explicit true from either check counts as a match.
            bool b = StrategyCommand.Check.RaidMissionIsAvailable(dataOwner.StrategyGameInstance, dataOwner.RaidMissionComponent.Tier) == true ||
                     StrategyCommand.Check.RaidMissionIsStarted(dataOwner.StrategyGameInstance, dataOwner.RaidMissionComponent.Tier) == true;

            gameObject.SetActiveFast(b ? isVisible : !isVisible);
        }
    }
}
