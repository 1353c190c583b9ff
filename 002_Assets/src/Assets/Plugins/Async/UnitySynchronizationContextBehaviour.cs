/*
 * Forwards Unity's per-frame Update to UnitySynchronizationContext, which drains its queued
 * callbacks.
 */
using UnityEngine;

namespace Assets.Plugins.Async
{
    internal sealed class UnitySynchronizationContextBehaviour : MonoBehaviour
    {
        private void Update()
        {
            UnitySynchronizationContext.Update();
        }
    }
}
