/*
 * Exposes a car item to UI subscribers. The car component is taken from the entity, and the car
 * template from game data by its template id; that template's Item serves as the item template.
 */
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiCarDataOwner : UiItemDataOwner {
        private CarTemplate carTemplate;

        public CarTemplate CarTemplate {
            get {
                return carTemplate ??
                       (carTemplate =
                           CarComponent == null
                               ? null
                               : Canvas.StrategyGameInstance.GameData.GetCarTemplate(CarComponent.TemplateId));
            }
            set {
                carTemplate = value;
                OnDataUpdated();
            }
        }

        public CarComponent CarComponent {
            get { return Entity == null ? null : Entity.GetComponent<CarComponent>(); }
        }

        protected override ItemTemplate GetItemTemplate() {
            // Overrides the base lookup so that ItemTemplate reads the car template's item.
            return CarTemplate == null ? null : CarTemplate.Item;
        }

        protected override void OnEntityUpdated() {
            base.OnEntityUpdated();
            // Going through the setter also notifies subscribers, before the Entity setter
            // notifies them again.
            CarTemplate = null;
        }
    }
}
