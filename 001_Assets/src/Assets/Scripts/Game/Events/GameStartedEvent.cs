/*
 * Carries a start time; two GameStartedEvent instances are equal exactly when their Time values
 * are equal.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    public sealed class GameStartedEvent : IEvent, IEquatable<GameStartedEvent>
    {
        public GameStartedEvent()
        {
        }

        public GameStartedEvent(DateTime time)
        {
            this.Time = time;
        }

        public DateTime Time { get; set; }

        /// <summary>
        /// A default Time adds 0. Time is settable, so changing it while the instance is a hash key
        /// changes its hash.
        /// </summary>
        public override int GetHashCode() { return (this.Time != default(DateTime) ? this.Time.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as GameStartedEvent); }

        public bool Equals(GameStartedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            return object.Equals(this.Time, other.Time);
        }

        public override string ToString() { return "GameStartedEvent" + ", Time: " + this.Time; }
    }
}
