/*
 * Picks one key-type item, a case, to show in the city and hands it to a data owner, or hides
 * itself when no case has a repair process. Each case is sorted by its repair process into
 * finished, started, or present but not started lists, and the first non-empty list in that order
 * wins. Among finished or started cases it picks the longest TimeToOpen, with ties going to the
 * earlier start time. Among ready cases it picks the longest process duration. The chosen index
 * goes to UiManager.SetCurrectCityCase and the case itself to caseDataOwner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

public class UiCasesChestMarker : UiCanvasElement
{
    [SerializeField] private UiCaseDataOwner caseDataOwner;

    private void Start()
    {
		// Falls back to a child UiCaseDataOwner when none is assigned in the inspector.
		if (caseDataOwner == null)
        {
            caseDataOwner = transform.GetComponentInChildren<UiCaseDataOwner>();
        }

        var cases = GameWorld.Strategy.Items.List()
            .Where(e => GameData.GetItemTemplate(e.GetComponent<ItemComponent>().TemplateId).Type == ItemType.Key)
            .ToList();

        var index = 0;
        var count = cases.Count;
        var started = new List<int>();
        var finished = new List<int>();
        var ready = new List<int>();
        for (int i = 0; i < count; i++)
        {
            var caseComponent = cases[i].GetComponent<ItemComponent>();
            // A case's process is the first repair process whose involved items include the case's
            // id. A case with no such process lands in no list.
            var caseProcess = GameWorld.Strategy.Processes.List(ProcessType.Repair).Select(e => e.GetComponent<ProcessComponent>()).FirstOrDefault(c => c.InvolvedItemIds.Contains(caseComponent.Id));

            if (caseProcess != null && StrategyCommand.Check.ProcessIsFinished(UiCanvas.StrategyGameInstance, caseProcess.Id) == true)
            {
                finished.Add(i);
            }
            else if (caseProcess != null && StrategyCommand.Check.ProcessIsStarted(UiCanvas.StrategyGameInstance, caseProcess.Id) == true)
            {
                started.Add(i);
            }
            else if (caseProcess != null && StrategyCommand.Check.ProcessIsStarted(UiCanvas.StrategyGameInstance, caseProcess.Id) != true)
            {
                ready.Add(i);
            }
        }

        if (finished.Count > 0)
        {
            count = finished.Count;
            var finishedTime = TimeSpan.Zero;
            var finishedIndex = 0;
            var finishedStartTime = float.PositiveInfinity;
            for (int i = 0; i < count; i++)
            {
                var caseComponent = cases[finished[i]].GetComponent<ItemComponent>();

                var caseProcess = GameWorld.Strategy.Processes.List(ProcessType.Repair).Select(e => e.GetComponent<ProcessComponent>()).FirstOrDefault(c => c.InvolvedItemIds.Contains(caseComponent.Id));

                var caseTemplate = GameData.GetCaseTemplate(caseComponent.TemplateId);
                var caseTime = caseTemplate.TimeToOpen;
                var caseStartTime = caseProcess.StartTime;
                // Mysterious cases are skipped. If every finished case is mysterious,
                // finishedIndex stays 0 and the first finished case is shown.
                if (caseTemplate.Kind != CaseKind.Mysterious)
                {
                    // Example: two cases of 2h each with start times 50 and 30 pick the second,
                    // since equal times prefer the earlier start. A 3h case would beat both.
                    if (caseTime > finishedTime || caseTime == finishedTime && caseStartTime < finishedStartTime)
                    {
                        finishedTime = caseTime;
                        finishedIndex = i;
                        finishedStartTime = caseStartTime;
                    }
                }
            }

            index = finished[finishedIndex];

        }
        else if (started.Count > 0)
        {
            count = started.Count;
            var startedTime = TimeSpan.Zero;
            var startedIndex = 0;
            var startedStartTime = float.PositiveInfinity;
            for (int i = 0; i < count; i++)
            {
                var caseComponent = cases[started[i]].GetComponent<ItemComponent>();

                var caseProcess = GameWorld.Strategy.Processes.List(ProcessType.Repair).Select(e => e.GetComponent<ProcessComponent>()).FirstOrDefault(c => c.InvolvedItemIds.Contains(caseComponent.Id));

                var caseTemplate = GameData.GetCaseTemplate(caseComponent.TemplateId);
                var caseTime = caseTemplate.TimeToOpen;
                var caseStartTime = caseProcess.StartTime;
                if (caseTemplate.Kind != CaseKind.Mysterious)
                {
                    if (caseTime > startedTime || caseTime == startedTime && caseStartTime < startedStartTime)
                    {
                        startedTime = caseTime;
                        startedIndex = i;
                        startedStartTime = caseStartTime;
                    }
                }
            }

            index = started[startedIndex];
        }
        else
        {
            count = ready.Count;
            var durationTime = TimeSpan.Zero;
            var maximumIndex = 0;
			   // With no ready cases either, the marker is hidden and the data owner is left
			   // untouched.
			   if (count > 0)
			   {
				  for (int i = 0; i < count; i++)
				  {
					 var caseComponent = cases[ready[i]].GetComponent<ItemComponent>();

					 var caseProcess = GameWorld.Strategy.Processes.List(ProcessType.Repair).Select(e => e.GetComponent<ProcessComponent>()).FirstOrDefault(c => c.InvolvedItemIds.Contains(caseComponent.Id));
					 var duration = caseProcess.GetDuration();
					 // The strict greater-than keeps the first of several equally long cases.
					 if (GameData.GetCaseTemplate(caseComponent.TemplateId).Kind != CaseKind.Mysterious && duration > durationTime)
					 {
						durationTime = duration;
						maximumIndex = i;
					 }
				  }

				  index = ready[maximumIndex];
			   }
			   else
			   {
				   gameObject.SetActiveFast(false);
				   
				   return;
			   }
        }

        // index is a position in the cases list, not in the finished, started or ready lists.
        UiManager.SetCurrectCityCase(index);
        caseDataOwner.Entity = cases[index];
    }
}
