/*
 * Once at Start, fills the required Text with a preloaded string looked up by the serialized key,
 * picking the Russian or English variant from the system language.
 */
using UnityEngine;
using Utils;

namespace Assets.Scripts.Game.UI.Common
{ 
    [RequireComponent(typeof(UnityEngine.UI.Text))]
    public class PreloadedLocalizationSetter : MonoBehaviour
    {
        [SerializeField]
        private string localizationKey;

        void Start()
        {
            var localizedText = LanguageHelper.PreloadedLocalizedStrings[localizationKey];
            GetComponent<UnityEngine.UI.Text>().text = LanguageHelper.IsRussianSystemLanguage() ? localizedText.Ru : localizedText.En;
        }
    }
}
