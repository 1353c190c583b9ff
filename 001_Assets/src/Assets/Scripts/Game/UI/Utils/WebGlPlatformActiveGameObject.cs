namespace Assets.Scripts.Game.UI.Utils
{
    using Assets.Scripts.Game.UI.Common;

    using UnityEngine;

    public class WebGlPlatformActiveGameObject : MonoBehaviour
    {
        private void Start()
        {
            // Switched off in Start, so the object's saved active state does not decide this.
            this.gameObject.Disable();
        }
    }
}
