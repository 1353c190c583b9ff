/*
 * Upgrades the bound playcard through UpgradePlaycardCommand when its button is clicked, and keeps
 * the button interactable only while a playcard component is bound. The command runs only if its
 * condition passes. Otherwise a failure sound plays and the first reason is logged.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards
{
    using System.Linq;
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    public class UiPlaycardLevelUpButtonComponent : UiDataOwnerComponent
    {
        public override void Start()
        {
            base.Start();
            this.GetComponent<Button>().onClick.AddListener(this.OnClicked);
        }

        public override void OnDataUpdated()
        {
            var dataOwner = this.DataOwner as UiPlaycardDataOwner;
            this.GetComponent<Button>().interactable = dataOwner != null && dataOwner.PlaycardComponent != null;
        }

        private void OnClicked()
        {
            var dataOwner = this.DataOwner as UiPlaycardDataOwner;
            // Checked again here because a click is handled separately from the last OnDataUpdated
            // that set interactable.
            if (dataOwner == null || dataOwner.PlaycardComponent == null)
            {
                return;
            }

            var command = new UpgradePlaycardCommand { PlaycardItemId = dataOwner.PlaycardComponent.Id };
            // CheckFast gates execution. The full Check runs only on failure, to find a reason to
            // log, and FirstOrDefault gives null when it yields no reason.
            if (command.GetCondition().CheckFast(dataOwner.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.PlayCardLevelUp);
                dataOwner.StrategyGameInstance.CommandProcessor.Execute(command);
            }
            else
            {
                SoundManager.PlayUiSound(UiSound.ShopBuyItemFail);
                Debug.LogWarning(command.GetCondition().Check(dataOwner.StrategyGameInstance).FirstOrDefault());
            }
        }
    }
}
