/*
 * Shows rusGraphics only for the exact code "ru-RU" and enGraphics for every other value,
 * including null, hiding the other one.
 */
using UnityEngine;

namespace Game.UI
{
	public class UiBattleResultsLanguageSetterController : MonoBehaviour {
		[SerializeField] private GameObject rusGraphics;
		[SerializeField] private GameObject enGraphics;

		public void SetLanguage(string language)
		{
			rusGraphics.SetActive(false);
			enGraphics.SetActive(false);
			if(language == "ru-RU")
			{
				rusGraphics.SetActive(true);
				enGraphics.SetActive(false);
			}
			else
			{
				rusGraphics.SetActive(false);
				enGraphics.SetActive(true);
			}
		}
	}
}
