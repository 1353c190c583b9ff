/*
 * References one ICharacter and compares by it. Unlike its sibling events it does not declare
 * IEquatable, so only its Equals(object) override reaches generic comparers.
 */
using System;
using Game.Tactical.View;
using Evrino.MadDogs.Game.Events;
namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleUpdateCharacterEventMoving : IEvent
    {
        public UiBattleUpdateCharacterEventMoving()
        {
        }

        public UiBattleUpdateCharacterEventMoving(ICharacter character)
        {
            this.character = character;
        }

        public ICharacter character { get; set; }

        public override int GetHashCode() { return (this.character != null ? this.character.GetHashCode() : 0); }

        /// <summary>
        /// A null, or another type such as UiBattleUpdateCharacterEvent holding the same character,
        /// fails the as cast and compares unequal.
        /// </summary>
        public override bool Equals(object value) { return this.Equals(value as UiBattleUpdateCharacterEventMoving); }

        /// <summary>
        /// A plain overload, reached from Equals(object) after the cast; two nulls under
        /// object.Equals count as equal characters.
        /// </summary>
        public bool Equals(UiBattleUpdateCharacterEventMoving other)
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

        public override string ToString() { return "UiBattleUpdateCharacterEventMoving" + ", character: " + this.character; }
    }
}
