/*
 * Wraps one skull's Animator and relays its show, gold and hide callbacks as UnityEvents;
 * UiWinAnimation chains its skulls through OnGold.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.UI.Canvases.Battle.Win
{
    [RequireComponent(typeof(Animator))]
    public class UiSkullAnimator : MonoBehaviour
    {
        public UnityEvent OnShow = new UnityEvent();

        public UnityEvent OnGold = new UnityEvent();

        public UnityEvent OnHide = new UnityEvent();

        public Animator Animator
        {
            get
            {
                return GetComponent<Animator>();
            }
        }

        public bool IsGold
        {
            get; private set;
        }

        private void OnShowEvent()
        {
            OnShow.Invoke();
        }
        
        private void OnGoldEvent()
        {
            // IsGold is set before listeners run and is never cleared, so it stays true for the
            // life of the skull.
            IsGold = true;
            OnGold.Invoke();
        }

        private void OnHideEvent()
        {
            OnHide.Invoke();
        }
    }
}
