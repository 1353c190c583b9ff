/*
 * Shows a random advice string from GameData in the attached Text, optionally setting the game
 * language from the system language first.
 */
using System;

using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class UiLoadingTextAdvice : MonoBehaviour
{
    private Text adviceText;
	[SerializeField]
	private bool forceSystemLanguage;
	void Awake()
	{
		adviceText = GetComponent<Text>();
	}

	public void SetGameData(GameData data)
	{
		if (data == null)
		{
			return;
		}

		if (forceSystemLanguage)
		{
			// A Russian system language picks the second supported language and any other picks
			// the first, so the list must hold at least two entries.
			var language = !LanguageHelper.IsRussianSystemLanguage()
				? data.SupportedLanguages[0]
				: data.SupportedLanguages[1];
			data.SetLanguage(language);
		}

		if (adviceText == null)
		{
			adviceText = GetComponent<Text> ();
		}

		var advices = data.GetAdviceStrings(false);

		var count = advices.Count;

		var random = UnityEngine.Random.Range(0, count);

		adviceText.text = advices [random].Text_ByLanguage;
	}
}
