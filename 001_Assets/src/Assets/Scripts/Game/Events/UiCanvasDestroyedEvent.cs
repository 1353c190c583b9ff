/*
 * Carries one UiCanvas; two instances are equal when their canvases are equal under object.Equals,
 * with two nulls counting as equal.
 */
using System;
using Assets.Scripts.Game.UI.Common.Canvas;
using Evrino.MadDogs.Game.Events;
namespace Assets.Scripts.Game.Events
{
    public sealed class UiCanvasDestroyedEvent : IEvent, IEquatable<UiCanvasDestroyedEvent>
    {
        public UiCanvasDestroyedEvent()
        {
        }

        public UiCanvasDestroyedEvent(UiCanvas uicanvas)
        {
            this.uiCanvas = uicanvas;
        }

        public UiCanvas uiCanvas { get; set; }

        /// <summary>
        /// A null canvas hashes to 0; otherwise the canvas's own hash is used, matching Equals.
        /// </summary>
        public override int GetHashCode() { return ((this.uiCanvas != null) ? this.uiCanvas.GetHashCode() : 0); }

        /// <summary>
        /// A UiCanvasCreatedEvent for the same canvas is a different type, so this returns false
        /// for it.
        /// </summary>
        public override bool Equals(object value) { return this.Equals(value as UiCanvasDestroyedEvent); }

        public bool Equals(UiCanvasDestroyedEvent other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (object.ReferenceEquals(this, other))
            {
                return true;
            } 

            return object.Equals(this.uiCanvas, other.uiCanvas);
        }

        public override string ToString() { return "UiCanvasDestroyedEvent" + ", uiCanvas: " + this.uiCanvas; }
    }
}
