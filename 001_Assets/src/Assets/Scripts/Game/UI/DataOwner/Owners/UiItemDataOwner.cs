/*
 * Base for owners whose entity is an item. The item component is read from the entity and cached.
 * The item template is resolved through an overridable lookup that defaults to game data by
 * template id. Changing the entity or the component clears the cached template.
 */
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiItemDataOwner : UiEntityDataOwner {
        private ItemTemplate itemTemplate;
        private ItemComponent itemComponent;

        public ItemComponent ItemComponent {
            get { return itemComponent ?? (itemComponent = Entity == null ? null : Entity.GetComponent<ItemComponent>()); }
            set {
                itemComponent = value;
                itemTemplate = null;
                OnDataUpdated();
            }
        }

        public ItemTemplate ItemTemplate {
            // Subclasses that override GetItemTemplate answer this from their own template, not
            // from the field the setter writes.
            get { return GetItemTemplate(); }
            set {
                itemTemplate = value;
                OnDataUpdated();
            }
        }

        protected virtual ItemTemplate GetItemTemplate() {
            return itemTemplate ?? (itemTemplate = ItemComponent == null
                       ? null
                       : Canvas.StrategyGameInstance.GameData.GetItemTemplate(ItemComponent.TemplateId));
        }

        protected override  void OnEntityUpdated() {
            base.OnEntityUpdated();
            itemTemplate = null;
            itemComponent = null;
        }
    }
}
