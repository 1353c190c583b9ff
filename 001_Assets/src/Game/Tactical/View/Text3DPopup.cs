/*
 * Shows a floating TextMesh popup that rises, scales and fades along animation curves, then
 * destroys its own GameObject. Awake captures the starting position, scale and colour that every
 * frame is measured against. UpNumber can restart the timer and make Update count the displayed
 * number up to its target. Progress runs to 1.2 × duration before destruction, so the curves are
 * also sampled past 1; for example, duration 2 lasts 2.4 seconds.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    [RequireComponent(typeof (TextMesh))]
    public class Text3DPopup : MonoBehaviour
    {
        public float duration = 2f;

        public AnimationCurve offset;
        public AnimationCurve alpha;
        public AnimationCurve scale;
        public AnimationCurve numberIncrement;

        public TextMesh _meshText;
        private          float _time, _tProgress;
        private          Vector3 _originScale, _startPosition;

        private Color _color;

        public  Color positiveColor = Color.green;
        public  Color negativeColor = Color.red;

        private float  _scaleFactor = 1;
        private string _prefix      = string.Empty;

        private float _startNum, _endNum;
        private bool  _isUpdateText;

        private bool _useAutoColor = true;
        private void Awake()
        {
            _originScale = transform.localScale;
            // Update rewrites the position as this start plus the curve offset, so moving the
            // object after Awake has no lasting effect.
            _startPosition = transform.position;
            _color = _meshText.color;
        }

        public void AddText(string text)
        {
            _meshText.text = text;
        }

        public void AddText(string text, Color color)
        {
            // The colour is kept in _color as well, so Update's alpha changes keep it.
            _meshText.color =  _color = color;
            AddText(text);
        }

        /// <summary>
        /// An explicit colour turns off automatic colouring for the rest of this popup's life,
        /// including later UpNumber calls without a colour.
        /// </summary>
        public void UpNumber(float num, float critScaleFactor, Color color)
        {
            _color  = color;
            _useAutoColor = false;
            UpNumber( num, critScaleFactor);
        }
        
        public void UpNumber(float num, float critScaleFactor)
        {
            // Only positive values get "+"; negatives carry their own sign, and zero gets no
            // prefix and the negative colour.
            _prefix = num > 0 ? "+" : string.Empty;

            if (_useAutoColor)
            {
                _color = num > 0 ? positiveColor : negativeColor;
            }

            _meshText.text = _prefix + _startNum;

            // Resets the clock, so the rise, scale and fade restart from the beginning.
            _time       = _tProgress = 0;
            _isUpdateText = true;
            _endNum     = num;
            // A crit factor of 0.5 makes the popup scale 1.5 times its original size.
            _scaleFactor = critScaleFactor + 1;
        }

        private void Update()
        {
            _time += Time.deltaTime;
            _tProgress = _time / duration;

            if (_tProgress < 1.2f)
            {
                transform.position = _startPosition + new Vector3(0, offset.Evaluate(_tProgress), 0);
                transform.localScale = _scaleFactor * _originScale * scale.Evaluate(_tProgress);
                _color.a = alpha.Evaluate(_tProgress);
                _meshText.color = _color;
                if (_isUpdateText)
                {
                    // Casting to int truncates toward zero; for example, -37 with a curve value of
                    // 0.5 shows -18.
                    _meshText.text = _prefix + (int) (_endNum * numberIncrement.Evaluate(_tProgress));
                }
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
