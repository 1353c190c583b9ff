/*
 * Carries one string, noImportantString, and compares by it ordinally and case-sensitively; two
 * null strings count as equal.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleSetDefaultWeaponEvent : IEvent, IEquatable<UiBattleSetDefaultWeaponEvent>
    {
        public UiBattleSetDefaultWeaponEvent()
        {
        }

        /// <summary>
        /// Any string, including null or empty, is stored as given.
        /// </summary>
        public UiBattleSetDefaultWeaponEvent(string noimportantstring)
        {
            this.noImportantString = noimportantstring;
        }

        public string noImportantString { get; set; }

        public override int GetHashCode() { return (this.noImportantString != null ? this.noImportantString.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiBattleSetDefaultWeaponEvent); }

        public bool Equals(UiBattleSetDefaultWeaponEvent other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (object.ReferenceEquals(this, other))
            {
                return true;
            } 

            // Two instances with "a" and "A" are unequal, since String.Equals is ordinal.
            return object.Equals(this.noImportantString, other.noImportantString);
        }

        public override string ToString() { return "UiBattleSetDefaultWeaponEvent" + ", noImportantString: " + this.noImportantString; }
    }
}
