/*
 * Exposes a weapon modification item to UI subscribers. Its modification template is looked up in
 * game data by the item component's template id, and that template's Item is used as the item
 * template.
 */
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiWeaponModificationDataOwner : UiItemDataOwner {
        private WeaponModificationTemplate  modificationTemplate;
        public WeaponModificationTemplate ModificationTemplate {
            get {
                return modificationTemplate ??
                       (modificationTemplate =
                           ItemComponent == null
                               ? null
                               : Canvas.StrategyGameInstance.GameData.GetWeaponModificationTemplate(ItemComponent.TemplateId));
            }
            set {
                modificationTemplate = value;
                OnDataUpdated();
            }
        }

        protected override ItemTemplate GetItemTemplate() {
            return ModificationTemplate == null ? null : ModificationTemplate.Item;
        }

        protected override void OnEntityUpdated() {
            base.OnEntityUpdated();
            // The base clears the item component, so the next read derives the template from the
            // new entity.
            modificationTemplate = null;
        }
    }
}
