/*
 * ScriptableObject asset holding a texture and an array of rectangles.
 */
namespace Game
{
    using UnityEngine;

    public class Atlas : ScriptableObject
    {
        public Texture2D texture;

        public Rect[] rect;
    }
}
