/*
 * Holds one pending tile action and runs it once on Click, passing TileMath.ortho.
 */
using System;
using UnityEngine;

namespace Game.Tactical.View
{
    public class Cheats : MonoBehaviour
    {
        public Action<Vector3> TileAction { get; set; }

        public bool Click()
        {
            // The action is cleared before it runs, so it fires once, and an action that sets a
            // new TileAction leaves that one pending; Click returns false when nothing was
            // pending.
            var action = TileAction;
            if (action == null)
                return false;

            TileAction = null;
            action(TileMath.ortho);
            return true;
        }
    }
}
