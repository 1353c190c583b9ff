/*
 * Carries one integer count; two instances are equal when their counts are equal.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiNotificationsChangedEvent : IEvent, IEquatable<UiNotificationsChangedEvent>
    {
        public UiNotificationsChangedEvent()
        {
        }

        public UiNotificationsChangedEvent(int count)
        {
            this.count = count;
        }

        public int count { get; set; }

        /// <summary>
        /// An Int32 hashes to itself, so a count of 7 hashes to 7 and a count of 0 to 0.
        /// </summary>
        public override int GetHashCode() { return (this.count != default(int)? this.count.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiNotificationsChangedEvent); }

        public bool Equals(UiNotificationsChangedEvent other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (object.ReferenceEquals(this, other))
            {
                return true;
            } 

            // Both ints are boxed and compared by value, so any two equal counts match, including
            // negatives.
            return object.Equals(this.count, other.count);
        }

        public override string ToString() { return "UiNotificationsChangedEvent" + ", count: " + this.count; }
    }
}
