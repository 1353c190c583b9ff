/*
 * Animates one slot reel. pictureSequense lists indices into gameObjects along the reel, with -1
 * meaning empty, and a phantom transform tweened from x 0 to 1 serves as scroll progress.
 * AnimateTo rebuilds the list so it starts on the three pictures last shown and ends with the
 * target in the middle row. Each tween update repositions the pictures, and OnComplete fires once
 * at the end.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.UI.Canvases.Casino
{
    public class UiCasinoSlot : MonoBehaviour
    {
        [SerializeField] private GameObject[] gameObjects;

        [SerializeField] private float delay;

        [SerializeField] private Transform phantom;

        public UnityAction OnComplete = () => { return; };

        private Sequence sequence;

        private int duration = 8;

        private int sequenseLength;

        private readonly int[] pictureSequense = new int[25];
        private void Start()
        {
            sequenseLength = pictureSequense.Length;

            PreFillPictures();
            UpdateOnPos(1);
        }

        private void PreFillPictures()
        {
            for (var i = 0; i < sequenseLength; i++)
            {
                pictureSequense[i] = -1;
            }
            var used = new System.Collections.Generic.List<int>();
            // Picks three different pictures for slots 22 to 24, which are the rows visible at
            // progress 1; the picks finish only with at least three pictures.
            for (int i = 1; i < 4; i++)
            {
                var next = UnityEngine.Random.Range(0, gameObjects.Length);
                while (used.Contains(next))
                {
                    next = UnityEngine.Random.Range(0, gameObjects.Length);
                }
                used.Add(next);
                pictureSequense[sequenseLength - i] = next;
            }
        }

        private void FillPictures(int target)
        {
            for (var i = 0; i < sequenseLength; i++)
            {
                // Slots 0 to 2 copy slots 22 to 24 before those are cleared, because the loop
                // reaches them first. At progress 0 slots 0 to 2 are the visible rows, so a new
                // spin starts on the old pictures.
                if (i < 3)
                {
                    pictureSequense[i] = pictureSequense[sequenseLength - (3 - i)];
                }
                else
                {
                    pictureSequense[i] = -1;
                }
            }
            // Index 23 is the middle visible row at progress 1, so the target ends centred.
            pictureSequense[sequenseLength - 2] = target;
            for (int i = 3; i < sequenseLength; i++)
            {
                if (i == sequenseLength - 2) continue;
                var index = GetIndex(i);
                pictureSequense[i] = index;
            }
        }

        private int GetIndex(int index)
        {
            var value = UnityEngine.Random.Range(0, gameObjects.Length);
            // Rerolls by recursion until the value differs from two entries on each side, checking
            // only the earlier side for slot 24. Later slots are still -1 while filling, so at
            // most three values are excluded and four pictures always leave a choice.
            if (index >= sequenseLength - 2)
            {
                if (value == pictureSequense[index - 1] ||
                    value == pictureSequense[index - 2])
                {
                    return GetIndex(index);
                }
            }
            else
            {
                if (value == pictureSequense[index - 1] ||
                    value == pictureSequense[index - 2] ||
                    value == pictureSequense[index + 1] ||
                    value == pictureSequense[index + 2])
                {
                    return GetIndex(index);
                }
            }
            return value;
        }

        public void AnimateTo(int position)
        {
            FillPictures(position);
            phantom.localPosition = Vector3.zero;
            sequence = DOTween.Sequence();
            sequence.SetEase(Ease.InOutCubic);
            sequence.AppendInterval(delay);
            // Progress runs from 0 to 1 over duration seconds, after the reel's own delay.
            sequence.Append(phantom.DOLocalMoveX(1, duration));
            sequence.OnUpdate(OnUpdate);
            sequence.AppendCallback(OnCompleteSequence);
        }

        private void OnCompleteSequence()
        {
            // Clearing sequence first means a second callback does nothing.
            if (sequence == null) return;
            sequence = null;
            OnComplete.Invoke();
        }

        private void OnUpdate()
        {
            UpdateOnPos(phantom.localPosition.x);
        }

        private void UpdateOnPos(float pos)
        {
            // Rows are 160 apart: at progress p, slot i sits at y = -320 - 3520p + 160(i+1). So p
            // = 0 shows slots 0 to 2 at -160, 0 and 160, and p = 1 shows slots 22 to 24; only rows
            // within ±250 are placed.
            var totalSpace = (sequenseLength - 3) * 160;
            var objPos = new Vector3(0f, -320f - totalSpace * pos);

            var used = new System.Collections.Generic.List<int>();
            for (int i = 0; i < sequenseLength; i++)
            {
                objPos.y = objPos.y + 160;
                if (objPos.y < -250 || objPos.y > 250 || pictureSequense[i] == -1) continue;
                used.Add(pictureSequense[i]);
                var go = gameObjects[pictureSequense[i]];
                go.transform.localPosition = objPos;
            }
            // Every picture not placed in a row is parked at y -300, below the visible band.
            objPos = new Vector3(0f, -300f);
            for (var i = 0; i < gameObjects.Length; i++)
            {
                if (used.Contains(i)) continue;
                gameObjects[i].transform.localPosition = objPos;
            }
        }
        public void SetDelay(float delayValue)
        {
            this.delay = delayValue;
        }
    }
}
