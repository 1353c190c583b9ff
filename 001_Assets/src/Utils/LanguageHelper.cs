/*
 * Keeps the chosen interface language in PlayerPrefs. With nothing saved, a Russian system
 * language maps to ru_RU and any other to en_US. The class also holds a shared table of preloaded
 * localized strings.
 */
using System.Collections.Generic;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Utils
{
    public static class LanguageHelper
    {
        private const string LanguagePrefsKey = "Language";

        public static readonly Dictionary<string, PreloadedLocalizedString> PreloadedLocalizedStrings = new Dictionary<string, PreloadedLocalizedString>();

        public static string GetSavedLanguage()
        {
            var language = PlayerPrefs.GetString(LanguagePrefsKey);
            // An empty saved value counts as unsaved and falls through to the system check.
            if (!string.IsNullOrEmpty(language))
                return language;

            return IsRussianSystemLanguage() ? GameData.Languages.ru_RU : GameData.Languages.en_US;
        }

        public static void SaveLanguage(string language)
        {
            PlayerPrefs.SetString(LanguagePrefsKey, language);
            PlayerPrefs.Save();
        }

        public static bool IsRussianSystemLanguage()
        {
            return Application.systemLanguage == SystemLanguage.Russian;
        }
    }
}
