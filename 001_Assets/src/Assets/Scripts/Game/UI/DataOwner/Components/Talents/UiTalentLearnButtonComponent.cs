/*
 * Button that starts talent training. The command pairs the talent item of the UiItemDataOwner
 * with the playcard chosen on the UiTalents canvas. The button stays visible when the command's
 * conditions pass, or when the first failing condition is EnoughtItemsForStartTalentTraining. A
 * click executes the command only if the fast check passes; otherwise it logs the first failed
 * condition.
 */
using System.Linq;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Talents
{
    [RequireComponent(typeof (UiButtonComponent))]
    public class UiTalentLearnButtonComponent : UiDataOwnerComponent
    {
        public override void Start()
        {
            base.Start();
            // The listener is attached to the Button's onClick directly, not through
            // UiButtonComponent.
            GetComponent<Button>().onClick.AddListener(this.Transmute);
        }

        private void Transmute()
        {
            var cmd = this.Cmd();
            if (cmd.GetCondition().CheckFast(this.DataOwner.StrategyGameInstance))
            {
                this.DataOwner.StrategyGameInstance.CommandProcessor.Execute(cmd);
            }
            else
            {
                Debug.LogWarning(cmd.GetCondition().Check(this.DataOwner.StrategyGameInstance).FirstOrDefault());
            }
        }

        /// <summary>
        /// Built fresh on every call, so the playcard id reflects the canvas selection at that
        /// moment.
        /// </summary>
        private StartTalentTrainingCommand Cmd()
        {
            return new StartTalentTrainingCommand()
            {
                TalentItemId = (this.DataOwner as UiItemDataOwner).ItemComponent.Id,
                PlaycardItemId = this.DataOwner.Canvas.UiCanvasManager.FindCanvas<UiTalents>().GetPlaycardId()
            };
        }

        public override void OnDataUpdated()
        {
            var dataOwner = this.DataOwner as Owners.UiItemDataOwner;
            if (dataOwner == null || dataOwner.ItemTemplate == null)
            {
                this.gameObject.Disable();
                return;
            }
            var requirementsBlock = this.Cmd().GetCondition();
            // Only the EnoughtItemsForStartTalentTraining failure keeps the button shown while the
            // check fails. Any other failed requirement hides it.
            if (!requirementsBlock.CheckFast(dataOwner.StrategyGameInstance) &&
                (requirementsBlock.Check(dataOwner.StrategyGameInstance).First().CheckMethod).Name !=
                "EnoughtItemsForStartTalentTraining")
            {
                this.gameObject.Disable();
            }
            else
            {
                this.gameObject.Enable();
            }
        }
    }
}
