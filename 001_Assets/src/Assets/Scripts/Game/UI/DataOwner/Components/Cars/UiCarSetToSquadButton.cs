/*
 * Button that sends the owner's car to the squad. A click builds a SetCarToSquadCommand for the
 * car item id. When the command's condition passes, the click plays a sound and runs the command
 * through the strategy instance's command processor; otherwise it logs the first reason the full
 * check returns. On each data update the button stays visible only for a car that is neither in
 * the squad nor in a raid, and its label is set to the localized drive text.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy.Cars;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cars
{
    [RequireComponent(typeof(Button))]
    public class UiCarSetToSquadButton : UiDataOwnerComponent
    {
        [SerializeField]
        private Text buttonText;

        public override void Start()
        {
            base.Start();
            GetComponent<Button>().onClick.AddListener(OnButtonClicked);
            buttonText.text = buttonText.text;
        }

        private void OnButtonClicked()
        {
            var uiCarDataOwner = (UiCarDataOwner)DataOwner;
            var command = new SetCarToSquadCommand {CarItemId = uiCarDataOwner.ItemComponent.Id};
            // Check is called only when CheckFast fails, and only its first result goes into the
            // log.
            if (command.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.CarAddToSquad);
                DataOwner.StrategyGameInstance.CommandProcessor.Execute(command);
            }
            else
            {
                Debug.LogWarning("SetCarToSquadCommand meets requirements  "
                    +  command.GetCondition().Check(DataOwner.StrategyGameInstance, true).FirstOrDefault());
            }
        }

        public override void OnDataUpdated()
        {
            var uiCarDataOwner = DataOwner as UiCarDataOwner;
            if (uiCarDataOwner == null || uiCarDataOwner.ItemComponent == null)
            {
                gameObject.Disable();
                return;
            }
            // A null result from the squad check counts as not in the squad.
            var isInSquad = Evrino.MadDogs.Game.Commands.Strategy.StrategyCommand.Check.CarIsInSquad(uiCarDataOwner.StrategyGameInstance, uiCarDataOwner.ItemComponent.Id) ?? false;
            var items = DataOwner.StrategyGameInstance.GameWorld.Strategy.Items;
            var carComponent = items == null ? null : items.GetCar(uiCarDataOwner.ItemComponent.Id);
            // If the strategy items have no car for this id, the car counts as not in a raid;
            // otherwise an OccupationComponent on the owner's entity marks it as in a raid.
            var isInRaid = carComponent == null? false : null != uiCarDataOwner.Entity.GetComponent<Evrino.MadDogs.Game.Components.Strategy.OccupationComponent>();
            gameObject.SetActiveFast(isInSquad==false && isInRaid == false);
            if (buttonText != null)
            {
                buttonText.text = Localization.DriveButton();
            }
        }
    }
}
