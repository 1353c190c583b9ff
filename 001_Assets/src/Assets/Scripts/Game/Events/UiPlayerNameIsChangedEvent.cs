/*
 * Carries one string, newName, and compares by it ordinally and case-sensitively, so "Ann" and
 * "ann" differ; two null names count as equal.
 */
using System;
using Evrino.MadDogs.Game.Events;
namespace Assets.Scripts.Game.Events
{
    public sealed class UiPlayerNameIsChangedEvent : IEvent, IEquatable<UiPlayerNameIsChangedEvent>
    {
        public UiPlayerNameIsChangedEvent()
        {
        }

        public UiPlayerNameIsChangedEvent(string newname)
        {
            this.newName = newname;
        }

        public string newName { get; set; }

        /// <summary>
        /// A null name hashes to 0; otherwise the string hash is used, matching the equality rule.
        /// </summary>
        public override int GetHashCode() { return (this.newName != null ? this.newName.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiPlayerNameIsChangedEvent); }

        public bool Equals(UiPlayerNameIsChangedEvent other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (object.ReferenceEquals(this, other))
            {
                return true;
            } 

            return object.Equals(this.newName, other.newName);
        }

        public override string ToString() { return "UiPlayerNameIsChangedEvent" + ", newName: " + this.newName; }
    }
}
