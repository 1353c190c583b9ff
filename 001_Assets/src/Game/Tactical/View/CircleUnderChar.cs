/*
 * Drives a character's ground marker: a skinned circle tinted through a MaterialPropertyBlock, a
 * matching background sprite, a "select" animator flag and a points label on its own backdrop.
 * IsVisible switches the circle and the sprite together, while IsVisibleCircle switches only the
 * circle.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class CircleUnderChar : MonoBehaviour
    {
        public TextMesh info;
        public SpriteRenderer bgInfo;

        public SkinnedMeshRenderer _render;
        public Animator _animator;

        public SpriteRenderer tileBg;

        private bool _isSelected;

        private Color Active = new Color(0.411f, 0f, 0.874f, 1f);
        private Color Deactive = new Color(0.431f, 0.431f, 0.431f, 1f);

        private MaterialPropertyBlock _block;
        private bool _isVisible;
        private bool _isVisibleCircle = true;

        private void Awake()
        {
            _block = new MaterialPropertyBlock();
            _render.GetPropertyBlock(_block);
            // _isVisible starts false, so this assignment passes the equality check and enables
            // both renderers.
            IsVisible = true;            
        }

        public void SetColor(Color c)
        {
            // Builds the block on demand when SetColor runs before Awake.
            if (_block == null)
            {
                _block = new MaterialPropertyBlock();
                _render.GetPropertyBlock(_block);
            }

            _block.SetColor("_Color", c);
            _render.SetPropertyBlock(_block);

            tileBg.color = c;
        }

        public void SetLocalPosition(Vector3 pos)
        {
            transform.localPosition = pos;
        }

        public void Selected(bool isSelected)
        {
            if (isSelected == _isSelected)
            {
                return;
            }
            _isSelected = isSelected;
            _animator.SetBool("select", isSelected);
        }

        public void ShowInfo(int points, bool isVisibleInfo = true, bool isActive = true)
        {
            info.text = points.ToString();         
            info.transform.gameObject.SetActive(isVisibleInfo);
            // Queue 4001 for the text and 4000 for its backdrop draws the number after the
            // backdrop. Reading .material creates a material instance for each renderer.
            info.GetComponent<Renderer>().material.renderQueue = 4001;
            bgInfo.material.renderQueue = 4000;
            bgInfo.material.SetColor("_Color", isActive == false ? Deactive : Active);
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { 
                if (_isVisible == value)
                {
                    return;
                }

                _isVisible = value;
                _render.enabled = _isVisible;
                tileBg.enabled = _isVisible;
                // Hiding also hides the label, but showing again leaves the label off until
                // ShowInfo is called.
                if (value == false)
                {
                    info.transform.gameObject.SetActive(false);
                }
            }
        }

        public bool IsVisibleCircle
        {
            get { return _isVisibleCircle; }
            // Skips the equality check and leaves _isVisible unchanged, so a later IsVisible
            // change overrides this setting.
            set {
                _isVisibleCircle = value;
                _render.enabled = value;
            }
        }
    }
}  
