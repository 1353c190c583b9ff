/*
 * Shows or hides a marker object once, in Start, according to which reward the serialized enum
 * selects. The choices are free roulette rolls, a finished daily case or repair process, a
 * finished raid, or a daily quest that can be completed. Because the check runs only in Start, the
 * marker does not refresh on its own afterwards.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Custom
{
	public class UiMarker : UiCanvasElement
    {
        [SerializeField]
        private UiMarkerEnum marker;

        void Start()
        {
            UpdateMarker();
        }

        private void UpdateMarker()
        {
            if (UiTutorial.IsTutorial)
            {
                gameObject.Disable();
            }
            switch (marker)
            {
                case UiMarkerEnum.Casino:
                    gameObject.SetActiveFast(GameWorld.Strategy.Player.GetRouletteFreeRolls() > 0);
                    break;
                case UiMarkerEnum.Cases:
                    var caseProcess = GameWorld.Strategy.Processes.GetDailyCaseProcess();
                    // The daily case counts only when its process exists and the check returns
                    // true. A null result from the check counts as false because of the == true
                    // comparison.
                    bool dailyCaseStatus = caseProcess != null && StrategyCommand.Check.ProcessIsFinished(UiCanvas.StrategyGameInstance, caseProcess.Id) == true;
                    // If the daily case is not ready, the marker falls back to any finished repair
                    // process.
                    if (!dailyCaseStatus)
                    {
						var status = GameWorld.Strategy.Processes.List(ProcessType.Repair).Select(GameWorld.Strategy.Processes.GetProcess)
                            .Any(p => StrategyCommand.Check.ProcessIsFinished(UiCanvas.StrategyGameInstance, p.Id) == true);

                        gameObject.SetActiveFast(status);
                    }
                    else
                    {
                        gameObject.SetActiveFast(dailyCaseStatus);
                    }

                    break;
                case UiMarkerEnum.Raid:
                    gameObject.SetActiveFast(
						GameWorld.Strategy.Processes.List(ProcessType.Raid).Select(GameWorld.Strategy.Processes.GetProcess)
                            .Any(p => StrategyCommand.Check.ProcessIsFinished(UiCanvas.StrategyGameInstance, p.Id) == true));
                    break;
                case UiMarkerEnum.DailyQuests:
                    // Example: with three quests of which only the second can be completed, Any
                    // returns true and the marker is shown.
                    var anyAvailable =
                        GameWorld.Strategy.DailyQuests.List().Select(GameWorld.Strategy.DailyQuests.GetDailyQuest)
                            .Any(q => StrategyCommand.Check.DailyQuestCanBeCompleted(StrategyGameInstance, q.Id) == true);

                    gameObject.SetActiveFast(anyAvailable);
                    break;
                default:
                    // Any enum value outside the four cases, such as one stored in serialized
                    // data, throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private enum UiMarkerEnum
        {
            Casino = 0,
            Cases = 1,
            Raid = 2,
            DailyQuests = 3
        }
    }
}
