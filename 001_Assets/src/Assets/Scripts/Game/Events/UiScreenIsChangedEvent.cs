/*
 * Carries a previous and a new UiScreen; two instances are equal only when both pairs match, in
 * the same roles, under object.Equals.
 */
using System;
using Assets.Scripts.Game.UI;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    public sealed class UiScreenIsChangedEvent : IEvent, IEquatable<UiScreenIsChangedEvent>
    {
        public UiScreenIsChangedEvent()
        {
        }
        
        public UiScreenIsChangedEvent(UiScreen previousscreen, UiScreen newscreen)
        {
            this.previousScreen = previousscreen;
            this.newScreen = newscreen;
        }

        public UiScreen previousScreen { get; set; }
        public UiScreen newScreen { get; set; }

        /// <summary>
        /// Adds the two hashes, with a default screen adding 0. Because addition ignores order, an
        /// event going from screen X to Y hashes the same as one going from Y to X, yet Equals
        /// tells them apart.
        /// </summary>
        public override int GetHashCode() { return (this.previousScreen != default(UiScreen) ? this.previousScreen.GetHashCode() : 0) + (this.newScreen != default(UiScreen) ? this.newScreen.GetHashCode() : 0); }

        public override bool Equals(object value) { return this.Equals(value as UiScreenIsChangedEvent); }

        public bool Equals(UiScreenIsChangedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            return object.Equals(this.previousScreen, other.previousScreen) && object.Equals(this.newScreen, other.newScreen);
        }

        /// <summary>
        /// Both screens appear in the text, previous first.
        /// </summary>
        public override string ToString() { return "UiScreenIsChangedEvent" + ", previousScreen: " + this.previousScreen + ", newScreen: " + this.newScreen; }
    }
}
