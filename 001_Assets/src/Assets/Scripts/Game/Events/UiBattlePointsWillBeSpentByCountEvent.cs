/*
 * Carries an integer count in pointsWillBeSpent; two instances are equal when their counts are
 * equal.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattlePointsWillBeSpentByCountEvent : IEvent, IEquatable<UiBattlePointsWillBeSpentByCountEvent>
    {
        public UiBattlePointsWillBeSpentByCountEvent()
        {
        }

        /// <summary>
        /// There is no range check, so zero and negative counts are stored as given.
        /// </summary>
        public UiBattlePointsWillBeSpentByCountEvent(int pointswillbespent)
        {
            this.pointsWillBeSpent = pointswillbespent;
        }

        public int pointsWillBeSpent { get; set; }

        /// <summary>
        /// An Int32 hashes to itself, so a count of 3 hashes to 3. Mapping the default of 0 to 0
        /// gives the same result as hashing it.
        /// </summary>
        public override int GetHashCode() { return (this.pointsWillBeSpent != default(int)? this.pointsWillBeSpent.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiBattlePointsWillBeSpentByCountEvent); }

        public bool Equals(UiBattlePointsWillBeSpentByCountEvent other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (object.ReferenceEquals(this, other))
            {
                return true;
            } 

            return object.Equals(this.pointsWillBeSpent, other.pointsWillBeSpent);
        }

        public override string ToString() { return "UiBattlePointsWillBeSpentByCountEvent" + ", pointsWillBeSpent: " + this.pointsWillBeSpent; }
    }
}
