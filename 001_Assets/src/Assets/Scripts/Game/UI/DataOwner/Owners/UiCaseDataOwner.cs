/*
 * Exposes a case item to UI subscribers. The case template comes from game data by the item's
 * template id, supplies the item template, and is dropped when the entity changes. The owner also
 * finds the running case-opening process that involves this item.
 */
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiCaseDataOwner : UiItemDataOwner, IProcessDataOwner {
        private CaseTemplate caseTemplate;

        public CaseTemplate CaseTemplate {
            get {
                return caseTemplate ??
                       (caseTemplate =
                           ItemComponent == null
                               ? null
                               : Canvas.StrategyGameInstance.GameData.GetCaseTemplate(ItemComponent.TemplateId));
            }
            set {
                caseTemplate = value;
                OnDataUpdated();
            }
        }

        protected override ItemTemplate GetItemTemplate() {
            return CaseTemplate == null ? null : CaseTemplate.Item;
        }

        public ProcessComponent ProcessComponent {
            get {
                // Searched on every read: returns the first OpenCase process whose involved item
                // ids contain this item's id. It is null when there is no item or no process
                // matches.
                return ItemComponent == null
                    ? null
                    : GameWorld.Strategy.Processes.List(ProcessType.OpenCase)
                        .Select(e => e.GetComponent<ProcessComponent>())
                        .FirstOrDefault(c => c.InvolvedItemIds.Contains(ItemComponent.Id));
            }
        }

        protected override void OnEntityUpdated() {
            base.OnEntityUpdated();
            CaseTemplate = null;
        }
    }
}
