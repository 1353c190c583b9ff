/*
 * Carries one string and compares by it, ordinally and case-sensitively, with two nulls counting
 * as equal.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleCaptureSkipButtonEvent : IEvent, IEquatable<UiBattleCaptureSkipButtonEvent>
    {
        public UiBattleCaptureSkipButtonEvent()
        {
        }

        public UiBattleCaptureSkipButtonEvent(string str)
        {
            this.str = str;
        }

        public string str { get; set; }

        public override int GetHashCode() { return (this.str != null ? this.str.GetHashCode() : 0); }

        /// <summary>
        /// The as cast yields null for any other type, so a UiBattleCaptureCaseButtonEvent with the
        /// same str is never equal to this one.
        /// </summary>
        public override bool Equals(object value) { return this.Equals(value as UiBattleCaptureSkipButtonEvent); }

        public bool Equals(UiBattleCaptureSkipButtonEvent other)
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

        /// <summary>
        /// A null str prints as nothing after the label, since string concatenation treats null as
        /// empty.
        /// </summary>
        public override string ToString() { return "UiBattleCaptureSkipButtonEvent" + ", str: " + this.str; }
    }
}
