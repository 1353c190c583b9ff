/*
 * Finds the running process that involves a daily case: for each process of type Case it checks
 * every involved item, keeps only items whose item template is a Case and whose case template kind
 * is DailyCase, and returns the first matching process, or null if none qualifies. Items helper
 * and GameData are resolved from the ProcessesHelper itself.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using System;
    using System.Collections.Generic;
    using Evrino.MadDogs.Artemis;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.GameParameters;

    public static class UiStrategyHelperExtensions
    {
        public static ProcessComponent GetDailyCaseProcess(this ProcessesHelper helper)
        {
            var items = helper.Resolve<ItemsHelper>();
            var gameData = helper.Resolve<GameData>();
            IEnumerable<Entity> list = helper.List(ProcessType.Case);
            foreach (var item in list)
            {
                var process = item.GetComponent<ProcessComponent>();
                foreach (var involvedItem in process.InvolvedItemIds)
                {
                    var caseItem = items.GetItem(involvedItem);
                    var template = gameData.GetItemTemplate(caseItem.TemplateId);
                    // Non-case items are skipped before GetCaseTemplate is asked for their
                    // template id.
                    if (template.Type != ItemType.Case)
                        continue;
                    var caseTemplate = gameData.GetCaseTemplate(caseItem.TemplateId);
                    if (caseTemplate.Kind != CaseKind.DailyCase)
                        continue;
                    return process;
                }
            }

            return null;
        }
    }
}
