/*
 * Exposes the scene's Animator and relays its show and hide callbacks as UnityEvents. The win
 * animation starts its skull chain on OnShow, and the lose animation reports OnHide as its end.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.UI.Canvases.Battle.Win
{
    [RequireComponent(typeof(Animator))]
    public class UiWinSceneAnimator : MonoBehaviour
    {
        public UnityEvent OnShow = new UnityEvent();

        public UnityEvent OnHide = new UnityEvent();

        public Animator Animator
        {
            get
            {
                return GetComponent<Animator>();
            }
        }

        private void OnShowEvent()
        {
            OnShow.Invoke();
        }
        
        private void OnHideEvent()
        {
            OnHide.Invoke();
        }
    }
}
