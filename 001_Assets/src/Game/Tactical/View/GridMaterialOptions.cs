/*
 * Holds the serializable settings for a grid material: color, texture, offsets, power factors and
 * an animate flag. It hashes them so that two option sets with equal values produce the same
 * number.
 */
using System;
using UnityEngine;

namespace Game.Tactical.View
{
    [Serializable]
    public class GridMaterialOptions
    {
        public Color color;
        public Texture texture;
        public Vector2 offsetTexture;
        public float offsetUnits;
        public float offsetFactor;
        public float texturePower;
        public float vertexColorPower;
        public bool isAnimate;

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = this.color.GetHashCode();
                // A texture counts by its instance ID, and a missing texture adds 0. The unchecked
                // block lets each multiply by 31 wrap on overflow instead of throwing.
                hash = hash * 31 + (this.texture == null ? 0 : this.texture.GetInstanceID());
                hash = hash * 31 + this.offsetTexture.GetHashCode();
                hash = hash * 31 + this.offsetUnits.GetHashCode();
                hash = hash * 31 + this.offsetFactor.GetHashCode();
                hash = hash * 31 + this.texturePower.GetHashCode();
                hash = hash * 31 + this.vertexColorPower.GetHashCode();
                return hash * 31 + this.isAnimate.GetHashCode();
            }
        }
    }
}
