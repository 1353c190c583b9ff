/*
 * Pairs an IDynamicObject with an Ability. Equals needs both to match under object.Equals, which
 * treats two nulls as equal and one null against a value as unequal.
 */
using System;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Game.Tactical.View;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleAbilityChangedEvent : IEvent, IEquatable<UiBattleAbilityChangedEvent>
    {
        public UiBattleAbilityChangedEvent()
        {
        }
        
        public UiBattleAbilityChangedEvent(IDynamicObject character, Ability ability)
        {
            this.character = character;
            this.ability = ability;
        }

        public IDynamicObject character { get; set; }
        public Ability ability { get; set; }

        /// <summary>
        /// Casting ability to object makes the null test a plain reference check that skips any ==
        /// operator Ability declares; a null member adds 0.
        /// </summary>
        public override int GetHashCode() { return (this.character != null ? this.character.GetHashCode() : 0) + ((object)this.ability != null ? this.ability.GetHashCode() : 0); }

        /// <summary>
        /// A null, or an object of another type, fails the as cast and yields false.
        /// </summary>
        public override bool Equals(object value) { return this.Equals(value as UiBattleAbilityChangedEvent); }

        public bool Equals(UiBattleAbilityChangedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            return object.Equals(this.character, other.character) && object.Equals(this.ability, other.ability);
        }

        public override string ToString() { return "UiBattleAbilityChangedEvent" + ", character: " + this.character + ", ability: " + this.ability; }
    }
}
