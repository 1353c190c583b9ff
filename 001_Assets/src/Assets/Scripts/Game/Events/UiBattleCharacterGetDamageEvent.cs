/*
 * Carries a character, a hitpoints value and a delta. Two instances are equal only when all three
 * match under object.Equals.
 */
using System;
using Evrino.MadDogs.Game.Events;
using Game.Tactical.View;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleCharacterGetDamageEvent : IEvent, IEquatable<UiBattleCharacterGetDamageEvent>
    {
        public UiBattleCharacterGetDamageEvent()
        {
        }
        
        /// <summary>
        /// The arguments go in the order hitpoints, then delta; swapping them builds a different,
        /// unequal event.
        /// </summary>
        public UiBattleCharacterGetDamageEvent(ICharacter character, int hitpointsvalue, int deltahitpointsvalue)
        {
            this.character = character;
            this.hitpointsValue = hitpointsvalue;
            this.deltaHitpointsValue = deltahitpointsvalue;
        }

        public ICharacter character { get; set; }
        public int hitpointsValue { get; set; }
        public int deltaHitpointsValue { get; set; }

        /// <summary>
        /// Adds the three hashes. An Int32 hashes to itself, so hitpointsValue 40 and
        /// deltaHitpointsValue -10 add 30 to the character's hash. Swapping the two numbers gives
        /// the same hash, but Equals still tells the two events apart.
        /// </summary>
        public override int GetHashCode() { return (this.character != null ? this.character.GetHashCode() : 0) + (this.hitpointsValue != default(int) ? this.hitpointsValue.GetHashCode() : 0) + (this.deltaHitpointsValue != default(int) ? this.deltaHitpointsValue.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiBattleCharacterGetDamageEvent); }

        public bool Equals(UiBattleCharacterGetDamageEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            // object.Equals boxes each int and compares the values; a non-null character is
            // compared with its own Equals.
            return object.Equals(this.character, other.character) && object.Equals(this.hitpointsValue, other.hitpointsValue) && object.Equals(this.deltaHitpointsValue, other.deltaHitpointsValue);
        }

        public override string ToString() { return "UiBattleCharacterGetDamageEvent" + ", character: " + this.character + ", hitpointsValue: " + this.hitpointsValue + ", deltaHitpointsValue: " + this.deltaHitpointsValue; }
    }
}
