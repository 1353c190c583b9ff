/*
 * Drives the button that spends currency to speed up a running case-opening process. The base
 * class stores the owner's process and calls EachSecondUpdate once a second. Each tick hides the
 * button if there is no process, the process has finished, or the tutorial is before its
 * ProcessStart step. Otherwise it reads the boost cost, shows the amount, picks a currency style
 * and recomputes the status that colours the price. A click builds a BoostProcessCommand, checks
 * its conditions, and either runs it or explains the first failing condition.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UiTutorialStep = Assets.Scripts.Game.UI.TutorialStep;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{
    public class UiCaseBoostButtonComponent : UiCaseProcessBaseComponent
    {
        [SerializeField]
        private Text buttonText;
        [SerializeField]
        private Text priceText;
        [SerializeField]
        private Image backImage;
        [SerializeField]
        private Image priceBackImage;
        [SerializeField]
        private Image iconImage;


       

        /// <summary>
        /// Style holds the icon and colour set for the boost currency and is chosen by SetStyle.
        /// Status selects which of those colours UpdateVisualization applies.
        /// </summary>
        protected UiBuyButtonStyle Style;
        protected UiBuyButtonStatus Status;


        public override void Start()
        {
            base.Start();

            GetComponent<Button>().onClick.AddListener(OnClicked);
            // The label is set once here from localization; later updates change only the price,
            // colours and icon.
            SetText(DataOwner.GameData.LocalizationStrings.BoostButtonText());
        }

       

        protected void SetText(string str)
        {
            buttonText.text = str;
        }

        protected void SetPrice(string str)
        {
            priceText.text = str;
        }

        protected void SetPrice(int count)
        {
            SetPrice(count.ToString());
        }
        private void OnClicked()
        {
            var cmd = GetCommand(DataOwner);

            // CheckFast gives only pass or fail, so the full Check (with true) runs only on
            // failure to find the first condition that failed.
            if (!cmd.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
            {
                var firstWrongCondtion = cmd.GetCondition().Check(DataOwner.StrategyGameInstance, true).FirstOrDefault();
                // Only a failure on the purchase condition gets a popup; it shows the currency and
                // amount from the first boost cost entry. Any other failure is only logged.
                if (firstWrongCondtion.CheckMethod.Name == nameof(StrategyConditions.CouldPurchaseProcessBoost))
                {
                    var price = DataOwner.GameWorld.Strategy.Processes.GetBoostCost(process.Id).First();
                    DataOwner.Canvas.UiManager.PopUpHelper.NotEnoughtMoney(price.Key, price.Value, UiSound.ShopBuyItemFail);
                }
                else
                {
                    Debug.LogError(firstWrongCondtion);
                }
            }
            else
            {
                // After execution a success sound plays and analytics records the case item's
                // template id; the cast assumes the owner is a UiCaseDataOwner.
                DataOwner.StrategyGameInstance.CommandProcessor.Execute(cmd);
                SoundManager.GetPlayer<UiSoundPlayer>().Play(UiSound.ShopBuyItemSuccesfull);
                var dataOwner = this.DataOwner as UiCaseDataOwner;
                DataOwner.Canvas.UiManager.AnaliticsController.BoostOpenCase(dataOwner.ItemComponent.TemplateId);
            }
        }

        /// <summary>
        /// Maps a currency template id to a style: the Money, RealMoney and WeaponParts ids each
        /// have one. An id matching none of them leaves Style as it was.
        /// </summary>
        protected void SetStyle(string itemtemplateId)
        {
            var itemTemplates = DataOwner.GameData.Items;
            if(itemtemplateId == itemTemplates.Money.Id)
            {
                SetStyle(UiBuyButtonStyle.MoneyStyle);
            }
            else if(itemtemplateId == itemTemplates.RealMoney.Id)
            {
                SetStyle(UiBuyButtonStyle.GoldStyle);
            }
            else if (itemtemplateId == itemTemplates.WeaponParts.Id)
            {
                SetStyle(UiBuyButtonStyle.RepairPartsStyle);
            }
            
        }

        protected void SetStyle(UiBuyButtonStyle style)
        {
            Style = style;
            iconImage.sprite = UiResourcesHelper.LoadFlatIcon(Style.IconSprite);
        }

        protected void SetStatus(UiBuyButtonStatus status)
        {
            Status = status;
            UpdateVisualization();
        }

        /// <summary>
        /// The back image is tinted only in Disabled status and is otherwise white. The price turns
        /// to the wrong colour, and its background appears, only in NotEnoughtMoney status.
        /// </summary>
        private void UpdateVisualization()
        {
            this.backImage.color = Status == UiBuyButtonStatus.Disabled ? Style.DisabledBackColor : Color.white;
            this.priceText.color = Status == UiBuyButtonStatus.NotEnoughtMoney ? Style.PriceWrongColor : Style.PriceColor;
            this.buttonText.color = Style.TextColor;

            this.priceBackImage.color = Style.PriceBackColor;
            priceBackImage.gameObject.SetActiveFast(Status == UiBuyButtonStatus.NotEnoughtMoney);
            this.iconImage.color = Style.IconColor;
        }

        public override void OnDataUpdated()
        {
            // EachSecondUpdate here can only hide the button, so it is re-enabled before the base
            // runs. The base then hides it again when there is no process, or runs
            // EachSecondUpdate to decide.
            gameObject.Enable();

            base.OnDataUpdated();

         


        }

        protected virtual void UpdateBoostPrice()
        {
            var price = DataOwner.GameWorld.Strategy.Processes.GetBoostCost(process.Id).First();
            SetPrice(price.Value);

            var cmd = GetCommand(DataOwner);


            // Worked cases: the check passes gives Normal; it fails with CouldPurchaseProcessBoost
            // as the first failing condition gives NotEnoughtMoney; it fails for any other reason
            // gives Normal, so the price turns red only for a lack of currency.
            Status = CheckFast(cmd) || GetFirstWrongCondition(cmd).CheckMethod.Name != nameof(StrategyConditions.CouldPurchaseProcessBoost)
                ? UiBuyButtonStatus.Normal
                : UiBuyButtonStatus.NotEnoughtMoney
            ;

            SetStatus(Status);
        }

        protected RequirementCheckResult GetFirstWrongCondition(Evrino.MadDogs.Game.Commands.Strategy.StrategyCommand cmd){

            return cmd.GetCondition().Check(DataOwner.StrategyGameInstance, true).FirstOrDefault();

        }

        protected bool CheckFast(Evrino.MadDogs.Game.Commands.Strategy.StrategyCommand cmd)
        {
            return cmd.GetCondition().CheckFast(DataOwner.StrategyGameInstance);
        }

        protected override void EachSecondUpdate()
        {
            // Clearing process also stops the base ManualUpdate from ticking until the next data
            // update supplies a process again.
            if (process == null ||
                process.IsFinished(DataOwner.GameWorld.Time) ||
                (UiTutorial.IsTutorial && DataOwner.UiManager.UiTutorial.CurrentStep < UiTutorialStep.ProcessStart))
            {
                process = null;
                gameObject.Disable();
                return;
            }

            // Each boost cost entry pairs a currency template id (Key) with an amount (Value). For
            // example, a Money key with value 50 shows "50" in MoneyStyle. UpdateBoostPrice then
            // writes the same price again and sets the status.
            var price = DataOwner.GameWorld.Strategy.Processes.GetBoostCost(process.Id).First();
            SetPrice(price.Value.ToString());
            SetStyle(price.Key);

            UpdateBoostPrice();
        }

        /// <summary>
        /// A new command is built for each use from the stored process, so process must not be null
        /// here.
        /// </summary>
        protected BoostProcessCommand GetCommand(UiDataOwner dataOwner)
        {
            var command = new BoostProcessCommand();
            command.ProcessId = process.Id;

            return command;
        }
    }



}
