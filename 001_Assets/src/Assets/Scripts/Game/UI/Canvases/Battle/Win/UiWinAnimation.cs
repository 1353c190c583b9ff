/*
 * Plays the victory sequence. When the scene reports it is shown, skulls turn gold one after
 * another, each gold event starting the next. Then the gold case opens, skulls fly into it one by
 * one raising OnSkullEarned, and the title, weapons and hand hide. The hand's hide start hides
 * leftover skulls and closes the case, and its hide end is exposed as OnEnded. SkullCount must be
 * set through SetSkullCount before Start, which reads it to decide whether the case is shown at
 * all.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.UI.Canvases.Battle.Win
{
    public class UiWinAnimation : MonoBehaviour
    {
        [SerializeField] private UiWinSceneAnimator sceneAnimator;

        [SerializeField] private UiHandAnimator handAnimator;

        [SerializeField] private Animator goldCaseAnimator;
        
        [SerializeField] private Animator leftWeaponAnimator;

        [SerializeField] private Animator rightWeaponAnimator;

        [SerializeField] private Animator titleAnimator;

        [SerializeField] private UiSkullAnimator goldSkullAnimator;

        [SerializeField] private UiSkullAnimator[] skulls;

        [SerializeField] private GameObject fireGameObject;

        [SerializeField] private GameObject chestGameObject;

        public int SkullCount;

        public UnityEvent OnEnded
        {
            get
            {
                return handAnimator.OnHideEnded;
            }
        }

        public UnityEvent OnSkullEarned = new UnityEvent();

        private void Start()
        {
            MoveChest();
            for (var i = 0; i < skulls.Length; i++)
            {
                // A fresh copy is taken per iteration, because a lambda capturing the for variable
                // would see its final value; skull i going gold continues the chain at i + 1.
                var index = i + 1;
                skulls[i].OnGold.AddListener(() => ToGold(index));
            }
            
            sceneAnimator.OnShow.AddListener(OnSceneShowed);
            handAnimator.OnHideStarted.AddListener(HideSkulls);
            
            if (SkullCount == 0)
                goldCaseAnimator.gameObject.Disable();

            this.UpdateChestPosition();
        }

        private void UpdateChestPosition()
        {
            var mainCamera = this.sceneAnimator.GetComponent<Camera>();
            var chestZ = chestGameObject.transform.position.z;
            // Converts the left screen edge at mid height to world space, then restores the
            // chest's own depth and moves it 0.35 units further left.
            chestGameObject.transform.position = mainCamera.ScreenToWorldPoint(new Vector3(0f, Screen.height / 2f, 0f));
            var chestPosition = chestGameObject.transform.position;
            chestPosition.z = chestZ;
            chestPosition.x -= 0.35f;
            chestGameObject.transform.position = chestPosition;
        }

        public void OnSceneShowed()
        {
            // Stops the scene Animator updating while the skull and case animations play.
            sceneAnimator.Animator.enabled = false;

            goldSkullAnimator.gameObject.Disable();
            
            if (this.SkullCount > 0) 
            {
                ToGold(0);
            }
            else
            {
                titleAnimator.SetTrigger("Hide");
                leftWeaponAnimator.SetTrigger("Hide");
                rightWeaponAnimator.SetTrigger("Hide");   
                Hide();
            }
        }

        private void ToGold(int i)
        {
            // Ends the chain. For example, with SkullCount 2, ToGold(0) triggers skull 0, its gold
            // event calls ToGold(1), skull 1's calls ToGold(2), and 2 >= 2 starts MoveSkulls.
            if (i >= SkullCount || i >= skulls.Length)
            {
                StartCoroutine(this.MoveSkulls());
                return;
            }

            // The first three skulls run a "Gold" trigger; the fourth is simply enabled, and
            // the chain then continues directly.
            if (i < 3)
            {
                skulls[i].Animator.SetTrigger("Gold");
            }
            else
            {
                skulls[i].gameObject.Enable();
                ToGold(i + 1);
            }
        }

        /// <summary>
        /// Timing with three skulls: the case opens at 0 s and skulls launch at 1, 1.25 and 1.5 s,
        /// each landing 0.5 s later. The title and weapons hide at 1.75 s and the hand at 2.25 s.
        /// </summary>
        private IEnumerator MoveSkulls()
        {
            goldCaseAnimator.SetTrigger("Open");

            yield return new WaitForSeconds(1f);
            
            for (int i = 0; i != this.SkullCount; i++)
            {
                MoveSkull(i);
                yield return new WaitForSeconds(0.25f);
            }
            
            leftWeaponAnimator.SetTrigger("Hide");
            rightWeaponAnimator.SetTrigger("Hide");   
            titleAnimator.SetTrigger("Hide");

            yield return new WaitForSeconds(0.5f);

            Hide();
        }

        private void MoveSkull(int i)
        {
            var skull = skulls[i];
            // On landing the case plays Hit, the skull is disabled so HideSkulls skips it, and
            // OnSkullEarned lets UiWin add one to its counter.
            skull.transform.DOMove(goldCaseAnimator.transform.position, 0.5f).SetEase(Ease.InQuad).OnComplete(() =>
            {
                goldCaseAnimator.SetTrigger("Hit");
                skull.gameObject.Disable();
                OnSkullEarned.Invoke();
            });
            skull.transform.DOScale(new Vector3(0.05f, 0.05f, 0.05f), 1);
        }

        private void Hide()
        {            
            handAnimator.Animator.SetTrigger("Hide");
            fireGameObject.Disable();
        }

        private void HideSkulls()
        {
            // Only skulls still active get Hide, since those that reached the case are disabled;
            // the case is closed only if it was not disabled for a zero count.
            foreach (var skull in skulls.Where(s => s.gameObject.activeSelf))
            {
                skull.Animator.SetTrigger("Hide");
            }
            
            if (goldCaseAnimator.gameObject.activeSelf)
            {
                goldCaseAnimator.SetTrigger("Close");   
            }
        }

        public void SetSkullCount(int count)
        {
            // Clamped to 0..4, so 6 becomes 4 and -1 becomes 0; MoveSkulls loops exactly this many
            // times.
            this.SkullCount = Mathf.Clamp(count, 0, 4);
        }

        private void MoveChest()
        {
            const float deltaX = -1.09f;

            // The float cast avoids integer division. At 1920x1080 the ratio is about 1.78, which
            // puts the case at a local x of about -1.94.
            var screenRatio = (float) Screen.width / Screen.height;
            var position = goldCaseAnimator.transform.localPosition;
            position.x = deltaX * screenRatio;
            goldCaseAnimator.transform.localPosition = position;
        }
    }
}
