/*
 * Carries one UiCanvas; two instances are equal when object.Equals finds their canvases equal,
 * with two nulls counting as equal.
 */
using System;
using Assets.Scripts.Game.UI.Common.Canvas;
using Evrino.MadDogs.Game.Events;
namespace Assets.Scripts.Game.Events
{
    public sealed class UiCanvasCreatedEvent : IEvent, IEquatable<UiCanvasCreatedEvent>
    {
        public UiCanvasCreatedEvent()
        {
        }

        public UiCanvasCreatedEvent(UiCanvas uicanvas)
        {
            this.uiCanvas = uicanvas;
        }

        public UiCanvas uiCanvas { get; set; }

        public override int GetHashCode() { return ((this.uiCanvas != null) ? this.uiCanvas.GetHashCode() : 0); }

        /// <summary>
        /// A UiCanvasDestroyedEvent for the same canvas fails the as cast, so it is never equal to
        /// this one.
        /// </summary>
        public override bool Equals(object value) { return this.Equals(value as UiCanvasCreatedEvent); }

        public bool Equals(UiCanvasCreatedEvent other)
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

        public override string ToString() { return "UiCanvasCreatedEvent" + ", uiCanvas: " + this.uiCanvas; }
    }
}
