/*
 * Drives the defeat scene. Once the scene animator reports it has been shown, the title is told to
 * hide, and the scene's hide event is what callers see as the end of the animation.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.UI.Canvases.Battle.Win
{
    public class UiLoseAnimation : MonoBehaviour
    {
        [SerializeField] private UiWinSceneAnimator sceneAnimator;

        [SerializeField] private Animator titleAnimator;

        public UnityEvent OnEnded
        {
            get
            {
                return sceneAnimator.OnHide;
            }
        }

        private void Start()
        {            
            sceneAnimator.OnShow.AddListener(() =>
            {
                titleAnimator.SetTrigger("Hide");
            });
        }
    }
}
