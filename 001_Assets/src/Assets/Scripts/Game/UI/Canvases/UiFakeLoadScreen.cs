/*
 * Shows a timed progress bar and a loading advice text, then destroys itself. Update adds frame
 * time until it reaches fakeLoadTime seconds; SelfDestruction, set during Initialize, makes
 * completion destroy the canvas, and a UIGameInitializedEvent destroys it at once.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.Events;
using Evrino.MadDogs.Game.Events;
using UnityEngine.UI;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("FakeLoadScreen/UiFakeLoadScreen")]
    [UiTopPanelDisabled]
    [UiBackButtonDisabled]
    public class UiFakeLoadScreen : UiCanvas
    {
        [SerializeField] private GameObject progressGameObject;
        [SerializeField] private Image progressImage;
        [SerializeField] private Text progressText;
        [SerializeField] private UiLoadingTextAdvice advice;

        /// <summary>
        /// Seconds for the bar to fill; with 5, after 2.5 seconds the bar is at 0.5 and the text
        /// reads 50%.
        /// </summary>
        [SerializeField] private float fakeLoadTime = 5;
        private bool animationIsCompleted;
        private float currentProgress;

        public override void Initialize()
        {
            base.Initialize();
            StartAnimation();
            SelfDestruction = true;
            advice.SetGameData(UiManager.StrategyGameInstance.GameData);
        }

        private void Update()
        {
            if (animationIsCompleted)
                return;

            currentProgress += Time.deltaTime;
            UpdateProgress(currentProgress/ fakeLoadTime);
        }

        private void StartAnimation()
        {
            progressGameObject.Enable();
            animationIsCompleted = false;
            UpdateProgress(0);
        }

        private void UpdateProgress(float value)
        {
            if (value >= 1)
            {
                progressImage.fillAmount = 1;
                animationIsCompleted = true;
                if (SelfDestruction)
                    Destroy();
            }
            else
            {
                progressImage.fillAmount = value;
                // The cast truncates, so 0.999 shows 99%; at 1 the text keeps its last value while
                // the fill completes.
                progressText.text = ((int)(value * 100)) + "%";
            }
        }

        /// <summary>
        /// Destroys now if the bar is full, otherwise leaves destruction to the moment it fills.
        /// </summary>
        public void TryDestroy()
        {
            if (animationIsCompleted)
                Destroy();
            else
                SelfDestruction = true;
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            if (eventObject is UIGameInitializedEvent)
                Destroy();
        }

    }

}
