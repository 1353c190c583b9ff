/*
 * Carries one TutorialStep value; two instances are equal when object.Equals finds their steps
 * equal.
 */
using System;
using Assets.Scripts.Game.UI;
using Evrino.MadDogs.Game.Events;
namespace Assets.Scripts.Game.Events
{
    public sealed class UiTutorialStepChangedEvent : IEvent, IEquatable<UiTutorialStepChangedEvent>
    {
        public UiTutorialStepChangedEvent()
        {
        }

        /// <summary>
        /// The parameterless constructor instead leaves step at default(TutorialStep).
        /// </summary>
        public UiTutorialStepChangedEvent(TutorialStep step)
        {
            this.step = step;
        }

        public TutorialStep step { get; set; }

        /// <summary>
        /// A step equal to default(TutorialStep) hashes to 0; any other uses its own hash, so equal
        /// steps hash alike.
        /// </summary>
        public override int GetHashCode() { return (this.step != default(TutorialStep) ? this.step.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiTutorialStepChangedEvent); }

        public bool Equals(UiTutorialStepChangedEvent other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (object.ReferenceEquals(this, other))
            {
                return true;
            } 

            return object.Equals(this.step, other.step);
        }

        public override string ToString() { return "UiTutorialStepChangedEvent" + ", step: " + this.step; }
    }
}
