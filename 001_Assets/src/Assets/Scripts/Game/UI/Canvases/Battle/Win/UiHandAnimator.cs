/*
 * Exposes the hand's Animator and turns two parameterless callbacks into UnityEvents.
 * UiWinAnimation listens to the hide start to hide the skulls, and hands the hide end out as its
 * own OnEnded.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.UI.Canvases.Battle.Win
{
    [RequireComponent(typeof(Animator))]
    public class UiHandAnimator : MonoBehaviour
    {
        public UnityEvent OnHideStarted = new UnityEvent();

        public UnityEvent OnHideEnded = new UnityEvent();

        public Animator Animator
        {
            get
            {
                return GetComponent<Animator>();
            }
        }

        private void OnHideStartedEvent()
        {
            OnHideStarted.Invoke();
        }
        
        private void OnHideEndedEvent()
        {
            OnHideEnded.Invoke();
        }
    }
}
