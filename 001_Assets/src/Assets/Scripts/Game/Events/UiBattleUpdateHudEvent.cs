/*
 * References one ICharacter; two instances are equal when their characters are equal under
 * object.Equals, with two nulls counting as equal.
 */
using System;
using Evrino.MadDogs.Game.Events;
using Game.Tactical.View;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleUpdateHudEvent : IEvent, IEquatable<UiBattleUpdateHudEvent>
    {
        public UiBattleUpdateHudEvent()
        {
        }
        
        public UiBattleUpdateHudEvent(ICharacter character)
        {
            this.character = character;
        }

        public ICharacter character { get; set; }

        /// <summary>
        /// A null character hashes to 0; otherwise the character's own hash is used, so equal
        /// events hash alike.
        /// </summary>
        public override int GetHashCode() { return (this.character != null ? this.character.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiBattleUpdateHudEvent); }

        public bool Equals(UiBattleUpdateHudEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            return object.Equals(this.character, other.character);
        }

        public override string ToString() { return "UiBattleUpdateHudEvent" + ", character: " + this.character; }
    }
}
