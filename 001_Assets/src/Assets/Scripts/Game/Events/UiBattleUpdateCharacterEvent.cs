/*
 * References one ICharacter and compares by it under object.Equals, so two events for equal
 * characters, or both with null, are Equal.
 */
using System;
using Game.Tactical.View;
using Evrino.MadDogs.Game.Events;
namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleUpdateCharacterEvent : IEvent, IEquatable<UiBattleUpdateCharacterEvent>
    {
        public UiBattleUpdateCharacterEvent()
        {
        }

        public UiBattleUpdateCharacterEvent(ICharacter character)
        {
            this.character = character;
        }

        /// <summary>
        /// Gets or sets the character.
        /// </summary>
        /// <value>
        /// The character.
        /// </value>
        public ICharacter character { get; set; }

        /// <summary>
        /// A null character hashes to 0, and a settable character makes the hash change when it is
        /// reassigned.
        /// </summary>
        public override int GetHashCode() { return (this.character != null ? this.character.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiBattleUpdateCharacterEvent); }

        /// <summary>
        /// A null other is rejected first; the same reference short-cuts to true.
        /// </summary>
        public bool Equals(UiBattleUpdateCharacterEvent other)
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

        public override string ToString() { return "UiBattleUpdateCharacterEvent" + ", character: " + this.character; }
    }
}
