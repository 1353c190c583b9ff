/*
 * Static helpers that report the frame in which the primary mouse button or any touch begins or
 * ends.
 */
using System.Linq;
using UnityEngine;

namespace Game
{
    public static class InputController
    {
        public static bool OnMouseDown
        {
            // True only during the frame of the press; a touch that began counts the same as a
            // left-button press.
            get { return Input.GetMouseButtonDown(0) || Input.touches.Any(touch => touch.phase == TouchPhase.Began); }
        }

        public static bool OnMouseRelease
        {
            get { return Input.GetMouseButtonUp(0) || Input.touches.Any(touch => touch.phase == TouchPhase.Ended); }
        }
    }
}
