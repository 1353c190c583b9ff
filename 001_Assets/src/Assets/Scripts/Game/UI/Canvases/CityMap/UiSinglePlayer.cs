/*
 * Runs the single-player battle button on the city map. Outside the tutorial, a click starts a
 * random available PVE mission; in the tutorial, it starts the mission for the current tutorial
 * step. StartMission builds a start-mission command with the squad car and playcards and checks
 * its conditions. It then executes the command, moves to the battle screen and fills the load
 * screen for that mission. The search text and spinner are hidden, and the blocker stays off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Canvases.Messages;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Items;
using Evrino.MadDogs;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Missions;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using Random = UnityEngine.Random;
using Assets.Scripts.Game.UI.Helpers;

namespace Assets.Scripts.Game.UI.Canvases.CityMap
{
	public class UiSinglePlayer:  MonoBehaviour
	{
		[SerializeField]
		private Button battleButton;

		[SerializeField]
		private Text searchText;

		[SerializeField]
		private Text buttonText;

		[SerializeField]
		private GameObject timeSpinner;

		[SerializeField]
		private GameObject blocker;

		[NonSerialized]
		public UiManager UiManager;

		public static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(UiBattlePrepare));

		public void Start()
		{
			searchText.gameObject.Disable();
			timeSpinner.Disable();
			buttonText.text = UiManager.StrategyGameInstance.GameData.LocalizationStrings.BattlePrepareSearchButton();
			// The tutorial flag is read once here, so only one handler is bound for the life of
			// the button.
			if (UiTutorial.IsTutorial)
			{
				battleButton.onClick.AddListener(StartTutorialMission);
			}
			else
			{
				battleButton.onClick.AddListener(StartSinglePlayer);
			}
			ChangeBlockerState(false);
		}

		private void StartTutorialMission()
		{	
			UiManager.StartTutorialMission(GetMissionId(UiManager.UiTutorial.CurrentStep));
		}

		/// <summary>
		/// Maps the three tutorial battle steps to mission ids; any other step falls back to the
		/// third battle's id.
		/// </summary>
		public static string GetMissionId(TutorialStep step)
		{
			if (step == TutorialStep.Battle1)
				return "Tutorial_Battle_1";
			if (step == TutorialStep.Battle2)
				return "Tutorial_Battle_2";
			if (step == TutorialStep.Battle3)
				return "Tutorial_Battle_3";

			return "Tutorial_Battle_3";
		}

		private void StartSinglePlayer()
		{
			// Same restart-notice block as the matchmaker button: it plays the cancel sound, shows
			// the server message and starts nothing.
			if (UiManager.BlockBattleBecauseOfRestartMessage)
			{
				SoundManager.PlayUiSound(UiSound.BattlePrepareBattleCancelSearch);
				UiManager.ShowServerMessagePopUp(null);
				return;
			}
			// The button stays disabled after this unless no PVE mission is available.
			battleButton.interactable = false;
			SoundManager.PlayUiSound(UiSound.BattlePrepareBattleStart);

			// Lists the ids of available missions, resolves each one to its component, and keeps
			// those whose template is PVE.
			var missions = UiManager.StrategyGameInstance.GameWorld.Strategy.Missions.List(MissionsFilter.IsAvailable)
				.Select(UiManager.StrategyGameInstance.GameWorld.Strategy.Missions.GetMission)
				.Where(c => UiManager.StrategyGameInstance.GameData.GetMissionTemplate(c.TemplateId).Type == MissionType.PVE)
				.ToList();

			// If no PVE mission is available, the button is turned back on and nothing starts.
			if (missions.Count == 0)
			{
				battleButton.interactable = true;
				return;
			}
			// The int overload excludes the upper bound, so with 3 missions the index is 0, 1 or
			// 2, each equally likely.
			var missionToStart = Random.Range(0, missions.Count);
			var missionComponent = missions[missionToStart];
			var mission = UiManager.StrategyGameInstance.GameData.GetMissionTemplate(missionComponent.TemplateId);

			StartMission(mission, UiManager.StrategyGameInstance, UiManager);
		}

		public static void StartMission(MissionTemplate missionTemplate, IStrategyGameInstance strategyGameInstance, UiManager uiManager)
		{
			StartMissionCommand command = new StartMissionCommand();
			command.MissionTemplateId = missionTemplate.Id;
			command.CarItemId = UiCarsHelper.GetSquadCarItemId(strategyGameInstance.GameWorld);
			// The id joins the prefix, the template id and a GUID with its hyphens removed (32 hex
			// digits), so template "M1" gives "Battle_PVE_M1" followed by those digits.
			command.UniqueId = "Battle_PVE_" + missionTemplate.Id + System.Guid.NewGuid().ToString().Replace("-", string.Empty);
			command.PlaycardItemIds = UiPlaycardsHelper.GetSquadPlaycardsIds(strategyGameInstance.GameWorld);

			// A mission that has already started is only logged; the command is still checked and
			// may run.
			if (StrategyCommand.Check.MissionIsStarted(strategyGameInstance, missionTemplate.Id).GetValueOrDefault(false))
			{
				Debug.LogError(string.Format("Mission {0} is already started, something going wrong", missionTemplate.Id));
			}
				
			// The quick check runs first, and the full check runs only on failure, to log its
			// first error; then nothing starts and the screen stays as it is.
			if (!command.GetCondition().CheckFast(strategyGameInstance))
			{
				var errors = command.GetCondition().Check(strategyGameInstance, true);
				var error = errors.FirstOrDefault();
				Debug.LogError(error);
				return;
			}
				
			strategyGameInstance.CommandProcessor.Execute(command);
			// The load screen is looked up after the redirect and given the template id before it
			// fills itself.
			uiManager.UiScreenManager.RedirectTo(UiScreen.UiBattle, null, false, false);
						
			var uiBattleLoadScreen = uiManager.UiCanvasManager.FindCanvas<UiBattleLoadScreen>();
			uiBattleLoadScreen.SetMission(missionTemplate.Id);
			uiBattleLoadScreen.FillMe();
		}

		void OnDestroy()
		{
			// Drops the manager reference when the object is destroyed.
			UiManager = null;
		}

		void ChangeBlockerState(bool state)
		{
			if (state)
			{
				blocker.Enable();
			}
			else
			{
				blocker.Disable();
			}
			UiManager.UiCanvasManager.FindCanvas<UiTopPanel>().BlockState(state);
		}
	}
}
