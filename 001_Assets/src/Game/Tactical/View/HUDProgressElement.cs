/*
 * A HUD bar whose fill is set by scaling its parent's X axis, and whose visibility toggles both
 * the GameObject and a separate background renderer.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class HUDProgressElement : HUDElement
    {
        public SpriteRenderer background;

        public void SetProgress(float progress)
        {
            if (float.IsNaN(progress))
                progress = 0;
            // NaN becomes 0, and no clamping is applied; for example, 0.5 halves the parent's
            // width.
            transform.parent.localScale = new Vector3(progress, 1, 1);
        }

        public override bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                // The object and background are touched only when the value changes.
                if (value != _isVisible)
                {
                    _isVisible = value;

                    gameObject.SetActive(value);
                    background.enabled = value;
                }
            }
        }
    }
}
