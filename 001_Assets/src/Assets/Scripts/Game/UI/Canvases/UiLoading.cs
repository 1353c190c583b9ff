/*
 * Drives a loading screen that persists across scene loads. It maps raw loading progress onto a
 * fill bar and a percentage, then switches to an initialization text near the end. SaveProgress
 * fixes the current display as the base for the next loading stage, and SetProgress scales the
 * remaining progress above that base. GameDataLoaded sets the language, localizes the text and
 * turns on the advice panel once game data exists.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Evrino.MadDogs.GameParameters;
using Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Loading/UiLoading")]
    [UiBackButtonDisabled]
    [UiTopPanelDisabled]
    public class UiLoading : UiCanvas
    {
        [SerializeField] private GameObject progressGameObject;
        [SerializeField] private Image progressImage;
        [SerializeField] private Text progressText;

        [SerializeField] private UiLoadingTextAdvice loadingAdvice;

        [SerializeField] private Text initText;

        /// <summary>
        /// The value last shown on the bar, from 0 to 1.
        /// </summary>
        private float currentProgress;
        /// <summary>
        /// The base saved by SaveProgress; when it is above zero, later progress fills only the
        /// span above it.
        /// </summary>
        private float savedProgress;

        /// <summary>
        /// When set, SetProgress ignores every update.
        /// </summary>
        public bool showInitActivated;

        public void Start()
        {
            Initialize();
            // Keeps the loading canvas alive through scene changes so it can go on showing
            // progress.
            DontDestroyOnLoad(gameObject);
            Show(false);

            initText.text = LanguageHelper.IsRussianSystemLanguage() ? "Инициализация" : "Initializing";
        }

        public void SetProgress(float progress)
        {
            if (showInitActivated)
            {
                return;
            }

            // The top clamp keeps the display below 100%: 0.995 shows as "99%".
            progress = Mathf.Clamp(progress, 0, 0.995f);

            if (progress > 0.002f)
            {
                progressGameObject.Enable();
                progressText.gameObject.Enable();
                initText.gameObject.Disable();
            }

            float fixValue = 0;

            // The first 5% of raw progress is stretched to fill 0 to 20%. Example: 0.03 × 4 = 0.12
            // shows "12%". Beyond 5%, a 0.2 floor applies instead.
            if (progress <= 0.05f)
            {
                progress *= 20 / 5f;
            }
            else
            {
                fixValue = 0.2f;
            }

            var savedValue = savedProgress > 0 ? savedProgress : fixValue;
            currentProgress = savedValue + (progress * (1 - savedValue));

            // This caps the display at the larger of the progress and the base. Example with no
            // saved base: 0.06 gives 0.2 + 0.06 × 0.8 = 0.248, capped to max(0.06, 0.2) = 0.2, so
            // the bar holds at 20% until raw progress passes 0.2. Then 0.5 gives min(0.6, 0.5) =
            // 0.5.
            currentProgress = Mathf.Min(currentProgress, Mathf.Max(progress, savedValue));

            progressImage.fillAmount = currentProgress;
            progressText.text = ((int) (currentProgress * 100f)) + "%";

            // The stretched early values top out at 0.2, so only raw progress of 0.98 or more
            // switches to the initialization text.
            if (progress>=0.98f)
            {
                ShowInit();
            }
        }
        
        public void GameDataLoaded(GameData data)
        {
            // Returns early without data or without the text object; in that case the language is
            // not set either.
            if(data == null || initText == null) return;

            var languageCode = LanguageHelper.IsRussianSystemLanguage()
                        ? GameData.Languages.ru_RU
                        : GameData.Languages.en_US;

            data.SetLanguage(languageCode);

            initText.text = data.LocalizationStrings.LoadingScreenInit();
            loadingAdvice.SetGameData(data);
            loadingAdvice.transform.parent.gameObject.Enable();
            loadingAdvice.gameObject.Enable();
        }

        public void SaveProgress()
        {
            savedProgress = currentProgress;
        }

        private void ShowInit()
        {
            initText.gameObject.Enable();
            progressGameObject.Disable();
            progressText.gameObject.Disable();
        }
    }
}
