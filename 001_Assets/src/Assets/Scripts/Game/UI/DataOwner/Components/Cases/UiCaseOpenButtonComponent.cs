/*
 * Drives the button that starts opening a case. It is shown only for a case owner that has an item
 * and no running process. Its price text shows the case's time to open, and that text is hidden
 * during the tutorial. A click sends a StartCaseOpenCommand for the case item. If the only problem
 * is that no further case may be opened, it shows a popup that depends on whether the player has
 * premium.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy.Cases;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{
    [RequireComponent(typeof(Button))]
    public class UiCaseOpenButtonComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private Text buttonText;

        [SerializeField]
        private Text priceText;

        

        public override void Start()
        {
            base.Start();
            GetComponent<Button>().onClick.AddListener(OnClicked);

            buttonText.text = buttonText.text;
        }

        private void OnClicked()
        {
            var dataOwner = (UiCaseDataOwner)this.DataOwner;
            var cmd = new StartCaseOpenCommand();
            cmd.CaseItemId = dataOwner.ItemComponent.Id;

            // On failure the fail sound always plays. The full Check runs only to find the first
            // condition that failed.
            if (!cmd.GetCondition().CheckFast(dataOwner.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.UiCasesFailToOpenCase);
                var firtsWrong = cmd.GetCondition().Check(dataOwner.StrategyGameInstance, true).FirstOrDefault();

                // Only the "could open another case" failure gets a popup. Any other failure
                // produces just the sound.
                if (firtsWrong.CheckMethod.Name == nameof(StrategyConditions.CouldOpenAnotherCase))
                {
                    var isVip = dataOwner.GameWorld.Strategy.Player.HasPremium;
                    var title = dataOwner.GameData.LocalizationStrings.PopUpOpenCasesTitle();
                    var text = !isVip ? dataOwner.GameData.LocalizationStrings.PopUpOpenCasesDescription() : dataOwner.GameData.LocalizationStrings.PopUpOpenCasesDescriptionVip();
                    // Premium players get a notification with a single cancel button. Other
                    // players get a confirm popup whose second action plays a click and redirects
                    // to the VIP store.
                    if (isVip)
                    {
                        dataOwner.Canvas.UiManager.PopUpHelper.Notification(title, text, dataOwner.GameData.LocalizationStrings.CancelButton());
                    }
                    else
                    {
                        var cancel = dataOwner.GameData.LocalizationStrings.PopUpOpenCasesCancelButton();
                        var confirm = dataOwner.GameData.LocalizationStrings.PopUpNoEmptySlotsForCasesBuyVipButton();
                        dataOwner.Canvas.UiManager.PopUpHelper.Confirm(title, text, cancel, confirm, null, () => {
                            SoundManager.PlayUiSound(UiSound.MapServiceClick);
                            dataOwner.Canvas.UiManager.UiScreenManager.RedirectTo(UiScreen.UiVipStore, null, false, false);
                        });
                    }
                }

            }
            else
            {
                SoundManager.PlayUiSound(UiSound.UiCasesOpenCase);
                dataOwner.StrategyGameInstance.CommandProcessor.Execute(cmd);
            }
        }
       

       
        public override void OnDataUpdated()
        {
            var dataOwner = this.DataOwner as UiCaseDataOwner;
            
            // A running process hides the button, so a case cannot be started twice from this UI.
            if (dataOwner == null || 
                dataOwner.ItemComponent == null ||
                dataOwner.ProcessComponent != null)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();

            if (UiTutorial.IsTutorial)
            {
                priceText.gameObject.Disable();
            }
            else
            {
                priceText.gameObject.Enable();
                // Time to open is formatted at half the label's font size. The time-to-open text
                // component uses the full size.
                priceText.text = UiTimeHelper.ParseProcessTime(dataOwner.CaseTemplate.TimeToOpen, priceText.fontSize / 2);
            }
        }
       
    }
}
