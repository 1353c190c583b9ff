/*
 * Sets _Color to half alpha while a character or the mouse overlaps the object, and back to full
 * alpha otherwise. The mouse flag comes from the collider's mouse events and the character flag is
 * set from outside. Update polls both flags every frame, but the property block is written only
 * when the transparent state changes.
 */
namespace Game.Tactical.View
{
    using UnityEngine;

    [RequireComponent(typeof(Collider))]
    public class ChangeOpacity : MonoBehaviour
    {
        Color overColor = new Color(1f, 1f, 1f, 0.5f);
        Color defaulColor = new Color(1f, 1f, 1f, 1f);
        Color currentColor = new Color(1f, 1f, 1f, 1f);

        private bool _isHaveOverlapByCharacter;
        private bool _isHaveOverlapByMouse;

        private Renderer _renderer;
        private MaterialPropertyBlock _block;

        public bool IsHaveOverlapByCharacter
        {
            get
            {
                return _isHaveOverlapByCharacter;
            }

            set
            {
                _isHaveOverlapByCharacter = value;
            }
        }

        public bool IsHaveOverlapByMouse
        {
            get
            {
                return _isHaveOverlapByMouse;
            }

            set
            {
                _isHaveOverlapByMouse = value;
            }
        }

        private bool IsTransparency { get; set; }


        void Overlap()
        {
            if (_isHaveOverlapByCharacter || IsHaveOverlapByMouse)
            {
                if (!IsTransparency)
                {
                    IsTransparency = true;
                    // IsTransparency guards the write, so the block is set once per change and not
                    // on every frame.
                    AminateColor(currentColor, overColor, 0.3f);
                }
            }
            else if (IsTransparency)
            {
                IsTransparency = false;
                AminateColor(currentColor, defaulColor, 0.3f);
            }
        }

        protected void Awake()
        {
            _renderer = GetComponent<Renderer>();
            _block = new MaterialPropertyBlock();
            // Starting from the renderer's existing block keeps its other property values when
            // _Color is written later.
            _renderer.GetPropertyBlock(_block);
        }

        void OnMouseEnter()
        {
            IsHaveOverlapByMouse = true;
        }

        void OnMouseExit()
        {
            IsHaveOverlapByMouse = false;
        }

        void AminateColor(Color from, Color to, float tweenDuration)
        {
            OnColorUpdated(to);
        }

        void OnColorUpdated(Color color)
        {
            currentColor = color;           
            // The colour goes through the property block, so the material asset is not modified.
            _block.SetColor("_Color", color);
            _renderer.SetPropertyBlock(_block);
        }

        void Update()
        {
            Overlap();
        }
    }
}
