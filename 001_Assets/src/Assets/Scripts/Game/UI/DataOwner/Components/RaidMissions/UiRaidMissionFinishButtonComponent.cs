/*
 * Completes a raid mission when its button is clicked. The click listener is registered in Start.
 * Each click builds a CompleteRaidMissionCommand from the owner's tier with one reward chest and
 * checks the command's condition against the strategy game instance. Only if that check passes
 * does it play the completion sound and execute the command.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy.Raids;
using Assets.Scripts.Game.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.RaidMissions
{
    [RequireComponent(typeof(Button))]
    public class UiRaidMissionFinishButtonComponent : UiDataOwnerComponent
    {
        public override void Start()
        {
            base.Start();

            GetComponent<Button>().onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            var ctx = GetCommand();

            if (!ctx.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
                return;

            SoundManager.PlayUiSound(UiSound.InformantCompleteRaid);
            DataOwner.StrategyGameInstance.CommandProcessor.Execute<CompleteRaidMissionCommand>(ctx);
        }

        private CompleteRaidMissionCommand GetCommand()
        {
            var dataOwner = DataOwner as UiRaidMissionDataOwner;

            // Any owner other than a raid mission owner throws here, before a command is built.
            if (dataOwner == null)
                throw new System.NullReferenceException("uiRaidMissionDataOwner");

            var command = new CompleteRaidMissionCommand
            {
                RewardChestCount = 1,
                Tier = dataOwner.RaidMissionComponent.Tier
            };

            return command;
        }
    }
}
