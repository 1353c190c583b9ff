/*
 * Wraps an Artemis entity and reads its tactical components on demand. Each component property
 * calls GetComponent on every access and returns null when the entity lacks that component, so
 * callers must check for null. Status checks go through the active effects of the
 * EffectsComponent, life state goes through HealthComponent, and identity comes from the entity id
 * and its playcard or stuff template. Two static comparisons order entities by id, or by team and
 * then id, for sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.GameParameters
{
    public class EntityInfo
    {
        /// <summary>
        /// Compares with CompareTo rather than subtraction, so extreme ids cannot overflow.
        /// </summary>
        public static readonly Comparison<EntityInfo> OrderById = (a, b) => a.Id.CompareTo(b.Id);

        public static readonly Comparison<EntityInfo> OrderByTeam = (a, b) =>
        {
            // Entities without a team sort as team 0, and ties fall back to entity id, which gives
            // a total order. For example, id 3 with no team sorts before id 5 on team 2.
            var byTeam = (a.Team == null ? 0 : (int)a.Team.Id).CompareTo(b.Team == null ? 0 : (int)b.Team.Id);
            return byTeam != 0 ? byTeam : OrderById(a, b);
        };

        /// <summary>
        /// The wrapped entity is required, and every property reads through it.
        /// </summary>
        public EntityInfo(Entity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            this.Entity = entity;
        }

        public Entity Entity { get; private set; }

        public int Id
        {
            get { return this.Entity.Id; }
        }

        public string TemplateId
        {
            // A playcard's template id takes priority over a stuff template id; the result is null
            // when the entity has neither.
            get
            {
                if (this.Playcard != null)
                {
                    return this.Playcard.TemplateId;
                }

                return this.Stuff == null ? null : this.Stuff.TemplateId;
            }
        }

        public bool IsDead
        {
            // Only entities with a Health component can be dead, so an entity without Health
            // always counts as alive.
            get { return this.Health != null && this.Health.HitPoints <= 0; }
        }

        public bool IsAlive
        {
            get { return !this.IsDead; }
        }

        public PlaycardComponent Playcard
        {
            get { return this.Entity.GetComponent<PlaycardComponent>(); }
        }

        public StuffComponent Stuff
        {
            get { return this.Entity.GetComponent<StuffComponent>(); }
        }

        public TeamComponent Team
        {
            get { return this.Entity.GetComponent<TeamComponent>(); }
        }

        public PositionComponent Position
        {
            get { return this.Entity.GetComponent<PositionComponent>(); }
        }

        public HealthComponent Health
        {
            get { return this.Entity.GetComponent<HealthComponent>(); }
        }

        public ArmorComponent Armor
        {
            get { return this.Entity.GetComponent<ArmorComponent>(); }
        }

        public DefenseComponent Defense
        {
            get { return this.Entity.GetComponent<DefenseComponent>(); }
        }

        public ActivityComponent Activity
        {
            get { return this.Entity.GetComponent<ActivityComponent>(); }
        }

        public MovementComponent Movement
        {
            get { return this.Entity.GetComponent<MovementComponent>(); }
        }

        public RangedWeaponComponent RangedWeapon
        {
            get { return this.Entity.GetComponent<RangedWeaponComponent>(); }
        }

        public MeleeWeaponComponent MeleeWeapon
        {
            get { return this.Entity.GetComponent<MeleeWeaponComponent>(); }
        }

        public WeaponMagazineComponent WeaponMagazine
        {
            get { return this.Entity.GetComponent<WeaponMagazineComponent>(); }
        }

        public EffectsComponent Effects
        {
            get { return this.Entity.GetComponent<EffectsComponent>(); }
        }

        public IEnumerable<Ability> Abilities
        {
            get
            {
                // Returns an empty sequence rather than null when the entity has no
                // AbilitiesComponent.
                var abilities = this.Entity.GetComponent<AbilitiesComponent>();
                return abilities == null ? Enumerable.Empty<Ability>() : abilities.Abilities;
            }
        }

        public bool IsPlaycard
        {
            get { return this.Playcard != null; }
        }

        public CountdownComponent Countdown
        {
            get { return this.Entity.GetComponent<CountdownComponent>(); }
        }

        public bool IsFrozen
        {
            get { return this.HasStatus(EffectStatus.Frozen); }
        }

        public bool IsStunned
        {
            get { return this.HasStatus(EffectStatus.Stun) || this.HasStatus(EffectStatus.Stan); }
        }

        public bool IsRooted
        {
            get { return this.HasStatus(EffectStatus.Immobilization); }
        }

        public bool IsHidden
        {
            get { return this.HasStatus(EffectStatus.Invisible); }
        }

        /// <summary>
        /// Behaves the same as the constructor, in a form usable where a Func&lt;Entity,
        /// EntityInfo&gt; is expected.
        /// </summary>
        public static EntityInfo Create(Entity entity)
        {
            return new EntityInfo(entity);
        }

        private bool HasStatus(EffectStatus status)
        {
            var effects = this.Effects;
            // Matches only effects whose Status equals the given value exactly. An effect whose
            // Status holds this flag together with other flags does not match.
            return effects != null && effects.Active.Any(e => e.Status == status);
        }

        public override string ToString()
        {
            return "EntityInfo " + this.Id + " " + this.TemplateId;
        }
    }
}
