/*
 * Carries one CaseCaputeZoneState value; two instances are equal when object.Equals finds their
 * states equal.
 */
using System;
using Assets.Scripts.Game.UI.Canvases.Battle;
using Evrino.MadDogs.Game.Events;
namespace Assets.Scripts.Game.Events
{
    public sealed class UiBattleCaseCaptureUpdateEvent : IEvent, IEquatable<UiBattleCaseCaptureUpdateEvent>
    {
        public UiBattleCaseCaptureUpdateEvent()
        {
        }

        public UiBattleCaseCaptureUpdateEvent(CaseCaputeZoneState state)
        {
            this.state = state;
        }

        public CaseCaputeZoneState state { get; set; }
        
        /// <summary>
        /// A state equal to default(CaseCaputeZoneState) hashes to 0; any other state uses its own
        /// hash, so equal states give equal hashes.
        /// </summary>
        public override int GetHashCode() { return (this.state != default(CaseCaputeZoneState)? this.state.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiBattleCaseCaptureUpdateEvent); }

        /// <summary>
        /// A null other returns false before any field is read, and the same reference returns true
        /// without comparing fields.
        /// </summary>
        public bool Equals(UiBattleCaseCaptureUpdateEvent other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (object.ReferenceEquals(this, other))
            {
                return true;
            } 

            return object.Equals(this.state, other.state);
        }

        public override string ToString() { return "UiBattleCaseCaptureUpdateEvent" + ", state: " + this.state; }
    }
}
