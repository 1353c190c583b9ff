/*
 * A tile that shows a path length as text over itself and starts hidden.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class MouseTile : Tile3D
    {
        public TextMesh textPathLength;
        public SpriteRenderer bgInfo;
        void Start()
        {
            base.IsVisible = false;
            // The tile uses queue 1002, the background 4000 and the text 4001, so the background
            // draws after the tile and the text after the background.
            render.material.renderQueue = 1002;
            bgInfo.material.renderQueue = 4000;
            textPathLength.GetComponent<Renderer>().material.renderQueue = 4001;
        }
        public void ShowLength(int l)
        {
            // A length of zero or less hides the text instead of showing it.
            if (l > 0)
            {
                textPathLength.text = l.ToString();
                
                textPathLength.transform.gameObject.SetActive(true);
            }
            else
            {
                textPathLength.transform.gameObject.SetActive(false);
            }

        }
        public override bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                base.IsVisible = value;
                if (!value)
                {
                    textPathLength.transform.gameObject.SetActive(false);
                }

            }
        }
    }
}
