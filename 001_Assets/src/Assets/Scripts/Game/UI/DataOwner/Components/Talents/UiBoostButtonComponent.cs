/*
 * Boost button for a running process. It hides itself when there is no process or when the process
 * has finished by game time. It refreshes the boost price about once a second from ManualUpdate.
 * On click it either executes a BoostProcessCommand or opens the not-enough-money pop-up. It
 * reaches the process through DataOwner cast to IProcessDataOwner, and in Start it subscribes to
 * the click event of the UiBuyButtonComponent on the same object.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Talents
{
    [RequireComponent(typeof(UiBuyButtonComponent))]
    public class UiBoostButtonComponent : UiDataOwnerComponent
    {
        private double lastUpdateTime;

        /// <summary>
        /// Requires DataOwner to implement IProcessDataOwner. Otherwise the as-cast gives null and
        /// reading ProcessComponent throws.
        /// </summary>
        private ProcessComponent ProcessComponent
        {
            get
            {
                ProcessComponent processComponent = (this.DataOwner as IProcessDataOwner).ProcessComponent;
                return processComponent;
            }
        }

        public override void Start()
        {
            base.Start();
            this.GetComponent<UiBuyButtonComponent>().OnClick.AddListener(new UnityAction(this.OnClicked));
        }

        private void OnClicked()
        {
            ProcessComponent processComponent = this.ProcessComponent;
            if (processComponent == null)
            {
                this.gameObject.Disable();
            }
            else
            {
                BoostProcessCommand boostProcessCommand =
                    new BoostProcessCommand() {ProcessId = processComponent.Id};
                if (boostProcessCommand.GetCondition().CheckFast(this.DataOwner.StrategyGameInstance))
                {
                    SoundManager.PlayUiSound(UiSound.BoostProcessForMoneySuccesfull);
                    this.DataOwner.StrategyGameInstance.CommandProcessor.Execute(boostProcessCommand);
                    // The button hides after a successful boost and reappears only through
                    // OnDataUpdated.
                    this.gameObject.Disable();
                }
                else
                {
                    var boostCost = this.DataOwner.GameWorld.Strategy.Processes.GetBoostCost(processComponent.Id);
                    // The pop-up shows only the first key and the first value of the boost cost.
                    this.DataOwner.Canvas.UiManager.PopUpHelper.NotEnoughtMoney(boostCost.Keys.First(),
                        boostCost.Values.First(), UiSound.ShopBuyItemFail);
                }
            }
        }

        public override void OnDataUpdated()
        {
            base.OnDataUpdated();
            IProcessDataOwner processDataOwner = this.DataOwner as IProcessDataOwner;
            if (processDataOwner == null || processDataOwner.ProcessComponent == null)
            {
                this.gameObject.Disable();
            }
            else
            {
                this.gameObject.SetActiveFast(!processDataOwner.ProcessComponent.IsFinished(this.DataOwner.GameWorld.Time));
            }
        }

        protected void EachSecondUpdate()
        {
            var processComponent = this.ProcessComponent;
            var boostCost = this.DataOwner.GameWorld.Strategy.Processes.GetBoostCost(processComponent.Id);
            // The whole boost cost is handed to the buy button, unlike the click path, which uses
            // only its first entry.
            this.GetComponent<UiBuyButtonComponent>().SetPrice(boostCost);
        }

        public override void ManualUpdate()
        {
            // TimeIsElapsed is evaluated first, so the interval is consumed even when there is no
            // process.
            if (this.TimeIsElapsed(1f) && this.ProcessComponent != null)
                this.EachSecondUpdate();
        }

        /// <summary>
        /// Returns false until the current tick count passes lastUpdateTime plus interval ×
        /// 10,000,000 ticks; a tick is 100 ns, so interval 1 means one second. lastUpdateTime
        /// starts at 0, so the first call returns true. On a true result lastUpdateTime is
        /// advanced, then set to the current tick count if it still trails by more than interval.
        /// </summary>
        protected bool TimeIsElapsed(float interval)
        {
            if (DateTime.Now.Ticks <= this.lastUpdateTime + interval * 10000000f)
                return false;
            this.lastUpdateTime += interval;
            if (DateTime.Now.Ticks - this.lastUpdateTime > interval)
                this.lastUpdateTime = DateTime.Now.Ticks;
            return true;
        }
    }
}
