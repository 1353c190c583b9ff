/*
 * Drives the button that completes a case-opening process. It is visible only once the process has
 * finished. A click sends a FinishCaseOpenCommand for that process, logs the first failing
 * condition if the command is refused, and otherwise plays a sound, executes the command and
 * reports the case template id to analytics.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy.Cases;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{
    [RequireComponent(typeof(Button))]
    public class UiCaseFinishProcessButtonComponent : UiCaseProcessBaseComponent
    {
        public override void Start()
        {
            base.Start();

            GetComponent<Button>().onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            var cmd = new FinishCaseOpenCommand()
            {
                CaseOpenProcessId = process.Id,
            };

            if (!cmd.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
            {
                var firtsWrong = cmd.GetCondition().Check(DataOwner.StrategyGameInstance, true).FirstOrDefault();

                Debug.LogError(firtsWrong);
            }
            else
            {
                // Here the sound plays before execution, whereas the boost button plays its sound
                // after.
                SoundManager.PlayUiSound(UiSound.UiCasesFinishOpenCase);
                DataOwner.StrategyGameInstance.CommandProcessor.Execute(cmd);
                var dataOwner = this.DataOwner as UiCaseDataOwner;
                DataOwner.Canvas.UiManager.AnaliticsController.OpenCase(dataOwner.ItemComponent.TemplateId);
            }
        }

        protected override void EachSecondUpdate()
        {
            // Unlike its sibling components, this one never clears process, so the base keeps
            // calling this method every second.
            var isFinished = process.IsFinished(DataOwner.GameWorld.Time);
            gameObject.SetActive(isFinished);
        }
    }
}
