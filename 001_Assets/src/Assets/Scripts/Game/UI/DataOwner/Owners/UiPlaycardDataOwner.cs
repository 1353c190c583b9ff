/*
 * Exposes a playcard to UI subscribers from one of three sources: the entity's playcard component,
 * an EntityInfo spawned for it in a mini world, or a template set directly. The playcard template
 * is resolved from whichever source is present, and it supplies the item template and the weapon
 * specializations. Setters that install a component or a template first clear the entity, which
 * wipes every cache, and then store their value.
 */
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiPlaycardDataOwner : UiItemDataOwner {
        private PlaycardTemplate playcardTemplate;
        private PlaycardComponent playcardComponent;
        private EntityInfo entityInfo;

        public EntityInfo EntityInfo {
            get {
                // A set value is returned as is. Otherwise each read spawns the playcard from the
                // strategy world into the mini world from UiPlaycardsHelper, and the result is not
                // stored in the field.
                return entityInfo ??
                       (PlaycardComponent == null
                           ? null
                           : UiPlaycardsHelper.GetOrCreateMiniWorld(GameData)
                               .SpawnPlaycard(GameWorld.Strategy, PlaycardComponent.Id));
            }
            set {
                entityInfo = value;
                playcardTemplate = null;
                OnDataUpdated();
            }
        }

        public PlaycardComponent PlaycardComponent {
            get {
                return playcardComponent ?? (playcardComponent = Entity == null ? null : Entity.GetComponent<PlaycardComponent>());
            }
            set {
                // Clearing the entity runs OnEntityUpdated, which would wipe the component if it
                // were assigned first.
                Entity  = null;
                playcardComponent = value;
                OnDataUpdated();
            }
        }

        public Evrino.MadDogs.Game.Components.Tactical.PlaycardComponent TacticalPlaycardComponent {
            get {
                return EntityInfo == null? null : EntityInfo.Playcard;
            }
        }

        public PlaycardTemplate PlaycardTemplate {
            get {
                return playcardTemplate ??
                       (playcardTemplate = PlaycardComponent == null ? 
                       EntityInfo != null? Canvas.StrategyGameInstance.GameData.GetPlaycardTemplate(EntityInfo.Playcard.TemplateId):null: 
                       Canvas.StrategyGameInstance.GameData.GetPlaycardTemplate(PlaycardComponent.TemplateId));
            }
            set {
                Entity  = null;
                playcardTemplate = value;
                OnDataUpdated();
            }
        }

        protected override ItemTemplate GetItemTemplate() {
            return PlaycardTemplate == null ? null : PlaycardTemplate.Item;
        }

        protected override void OnEntityUpdated() {
            base.OnEntityUpdated();
            playcardTemplate = null;
            playcardComponent = null;
            entityInfo = null;
        }

        public WeaponType MeleeSpecialization {
            get {
                if (PlaycardTemplate == null) {
                    return WeaponType.None;
                }
                var skinWeaponSpecType = PlaycardTemplate.WeaponSpecialization;
                // Returns the template's specialization only when it is a melee type other than
                // None.
                if (WeaponsHelper.IsItMeleeType(PlaycardTemplate.WeaponSpecialization) && skinWeaponSpecType != WeaponType.None) {
                    return PlaycardTemplate.WeaponSpecialization;
                }
                if (WeaponsHelper.IsItMeleeType(PlaycardTemplate.WeaponSpecialization) && skinWeaponSpecType != WeaponType.None) {
                    return PlaycardTemplate.WeaponSpecialization;
                }
                return WeaponType.None;
            }
        }

        public WeaponType RangedSpecialization {
            get {
                if (PlaycardTemplate == null) {
                    return WeaponType.None;
                }
                // The PlaycardTemplate read above fills the field used here. A ranged
                // specialization is returned; anything else gives None.
                if (WeaponsHelper.IsItRangedType(playcardTemplate.WeaponSpecialization)) {
                    return PlaycardTemplate.WeaponSpecialization;
                }
                if (WeaponsHelper.IsItRangedType(playcardTemplate.WeaponSpecialization)) {
                    return PlaycardTemplate.WeaponSpecialization;
                }
                return WeaponType.None;
            }
        }
    }
}
