/*
 * References one ICharacter; two instances are equal when object.Equals finds their characters
 * equal, and both null counts as equal.
 */
using System;
using Evrino.MadDogs.Game.Events;
using Game.Tactical.View;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleMovePointsChangedEvent : IEvent, IEquatable<UiBattleMovePointsChangedEvent>
    {
        public UiBattleMovePointsChangedEvent()
        {
        }
        
        public UiBattleMovePointsChangedEvent(ICharacter character)
        {
            this.character = character;
        }

        public ICharacter character { get; set; }

        /// <summary>
        /// A null character hashes to 0, so every event built with the parameterless constructor
        /// shares one hash and equals every other such event.
        /// </summary>
        public override int GetHashCode() { return (this.character != null ? this.character.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiBattleMovePointsChangedEvent); }

        public bool Equals(UiBattleMovePointsChangedEvent other)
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

        public override string ToString() { return "UiBattleMovePointsChangedEvent" + ", character: " + this.character; }
    }
}
