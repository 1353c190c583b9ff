/*
 * Carries a finish time and a score and compares by value: two instances with equal Time and Score
 * are Equal. EventQueue still tells queued events apart by reference.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    public sealed class GameFinishedEvent : IEvent, IEquatable<GameFinishedEvent>
    {
        public GameFinishedEvent()
        {
        }

        public GameFinishedEvent(DateTime time, int score)
        {
            this.Time = time;
            this.Score = score;
        }

        public DateTime Time { get; set; }
        public int Score { get; set; }

        /// <summary>
        /// Adds the two field hashes, with a default field adding 0. An Int32 hashes to itself, so
        /// Score 5 adds 5. Because both properties are settable, changing one changes the hash.
        /// </summary>
        public override int GetHashCode() { return (this.Time != default(DateTime) ? this.Time.GetHashCode() : 0) + (this.Score != default(int) ? this.Score.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as GameFinishedEvent); }

        public bool Equals(GameFinishedEvent other)
        {
            if (other == null) 
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            return object.Equals(this.Time, other.Time) && object.Equals(this.Score, other.Score);
        }

        public override string ToString() {  return "GameFinishedEvent" + ", Time: " + this.Time + ", Score: " + this.Score; }
    }
}
