/*
 * Carries one string, noImportantString, and compares by it: strings that are equal by ordinal
 * comparison, or both null, make two instances Equal.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleCompleteEvent : IEvent, IEquatable<UiBattleCompleteEvent>
    {
        public UiBattleCompleteEvent()
        {
        }

        public UiBattleCompleteEvent(string noimportantstring)
        {
            this.noImportantString = noimportantstring;
        }

        public string noImportantString { get; set; }

        /// <summary>
        /// A null string hashes to 0; otherwise the string hash is used, in line with the equality
        /// above.
        /// </summary>
        public override int GetHashCode() { return (this.noImportantString != null ? this.noImportantString.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiBattleCompleteEvent); }

        public bool Equals(UiBattleCompleteEvent other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (object.ReferenceEquals(this, other))
            {
                return true;
            } 

            return object.Equals(this.noImportantString, other.noImportantString);
        }

        /// <summary>
        /// A null string prints as empty after the label, since concatenation treats null as empty
        /// text.
        /// </summary>
        public override string ToString() { return "UiBattleCompleteEvent" + ", noImportantString: " + this.noImportantString; }
    }
}
