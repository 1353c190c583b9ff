/*
 * Carries one string and compares by it. object.Equals defers to String.Equals, which is ordinal
 * and case-sensitive, so "Ok" and "ok" differ. Two null strings count as equal.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleCaptureCaseButtonEvent : IEvent, IEquatable<UiBattleCaptureCaseButtonEvent>
    {
        public UiBattleCaptureCaseButtonEvent()
        {
        }

        public UiBattleCaptureCaseButtonEvent(string str)
        {
            this.str = str;
        }

        public string str { get; set; }

        /// <summary>
        /// A null str hashes to 0; otherwise the string's own hash is used, matching the equality
        /// rule.
        /// </summary>
        public override int GetHashCode() { return (this.str != null ? this.str.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiBattleCaptureCaseButtonEvent); }

        public bool Equals(UiBattleCaptureCaseButtonEvent other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (object.ReferenceEquals(this, other))
            {
                return true;
            } 

            return object.Equals(this.str, other.str);
        }

        public override string ToString() { return "UiBattleCaptureCaseButtonEvent" + ", str: " + this.str; }
    }
}
