/*
 * Exposes a weapon item to UI subscribers. The weapon component is cached from the entity, the
 * weapon template is looked up in game data by its template id, and that template's Item becomes
 * the item template.
 */
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiWeaponDataOwner : UiItemDataOwner {
        private WeaponTemplate weaponTemplate;
        private WeaponComponent weaponComponent;

        public WeaponComponent WeaponComponent {
            get {
                return weaponComponent ??
                       (weaponComponent = Entity == null ? null : Entity.GetComponent<WeaponComponent>());
            }
            set {
                weaponComponent = value;
                // Clearing the template makes the next read derive it from the new component.
                weaponTemplate = null;
                OnDataUpdated();
            }
        }

        public WeaponTemplate WeaponTemplate {
            get {
                return weaponTemplate ?? (weaponTemplate =  WeaponComponent == null ? null : Canvas.StrategyGameInstance.GameData.GetWeaponTemplate(WeaponComponent.TemplateId));
            }
            set {
                weaponTemplate = value;
                OnDataUpdated();
            }
        }

        

        protected override ItemTemplate GetItemTemplate() {
            return WeaponTemplate == null ? null : WeaponTemplate.Item;
        }

        protected override void OnEntityUpdated() {
            base.OnEntityUpdated();
            // Both caches are dropped, so the next reads use the new entity.
            weaponComponent = null;
            weaponTemplate = null;
        }
    }
}
