/*
 * Button that transmutes the talent item of its UiItemDataOwner. A TransmuteTalentsCommand holding
 * just that one id is rebuilt for every check. The button is shown only when the command's fast
 * condition check passes. A click either executes the command with the success sound or logs the
 * first failed condition as a warning.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.Game.Commands.Strategy.Items;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Talents
{
    [RequireComponent(typeof (UiButtonComponent))]
    public class UiTalentTransmuteButtonComponent : UiDataOwnerComponent
    {
        public override void Start()
        {
            base.Start();
            this.GetComponent<Button>().onClick.AddListener(new UnityAction(this.Transmute));
        }

        private void Transmute()
        {
            var cmd = this.Cmd();
            if (cmd.GetCondition().CheckFast(this.DataOwner.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.TalentsExchangeButtonSuccessful);
                this.DataOwner.StrategyGameInstance.CommandProcessor.Execute(cmd);
            }
            else
            {
                Debug.LogWarning(cmd.GetCondition().Check(this.DataOwner.StrategyGameInstance).FirstOrDefault());
            }
        }

        private TransmuteTalentsCommand Cmd()
        {
            // The set holds exactly one id, the item of this owner.
            return new TransmuteTalentsCommand()
            {
                TalentItemIds = new OrderedSet<int>(new List<int>()
                {
                    (this.DataOwner as UiItemDataOwner).ItemComponent.Id
                })
            };
        }

        public override void OnDataUpdated()
        {
            var dataOwner = this.DataOwner as UiItemDataOwner;
            if (dataOwner == null || dataOwner.ItemTemplate == null)
            {
                this.gameObject.Disable();
                return;
            }
            // Any failed condition hides this button, unlike the learn button, which stays visible
            // on an item shortage.
            this.gameObject.SetActiveFast(this.Cmd().GetCondition().CheckFast(dataOwner.StrategyGameInstance));
        }
    }
}
