/*
 * Carries one TeamId in nextTeam; two instances are equal when object.Equals finds their TeamId
 * values equal.
 */
using System;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleEndTurnEvent : IEvent, IEquatable<UiBattleEndTurnEvent>
    {
        /// <summary>
        /// Leaves nextTeam at default(TeamId), which hashes to 0 below.
        /// </summary>
        public UiBattleEndTurnEvent()
        {
        }

        public UiBattleEndTurnEvent(TeamId nextteam)
        {
            this.nextTeam = nextteam;
        }

        public TeamId nextTeam { get; set; }

        /// <summary>
        /// Only a non-default TeamId adds its own hash, so default and non-default values hash
        /// apart unless a collision occurs.
        /// </summary>
        public override int GetHashCode() { return (this.nextTeam != default(TeamId)? this.nextTeam.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiBattleEndTurnEvent); }

        public bool Equals(UiBattleEndTurnEvent other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (object.ReferenceEquals(this, other))
            {
                return true;
            } 

            return object.Equals(this.nextTeam, other.nextTeam);
        }

        public override string ToString() { return "UiBattleEndTurnEvent" + ", nextTeam: " + this.nextTeam; }
    }
}
