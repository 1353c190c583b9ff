/*
 * Settings screen with three tabs, each of which shows its own content object, plus a language
 * dropdown built from the supported language list. Picking a dropdown entry sets that language by
 * its index.
 */
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiResource("Settings/UiSettings")]
	[UiTopPanelDisabled]
	public class UiSettings : UiCanvas
	{
		[SerializeField] private UiSimpleTab progressTab;
		[SerializeField] private UiSimpleTab graphicsTab;
		[SerializeField] private UiSimpleTab promoTab;
		[SerializeField] private GameObject progressGameObject;
		[SerializeField] private GameObject graphicsGameObject;
		[SerializeField] private GameObject promoGameObject;
		private UiTabPanel<UiTab> tabPanel;
		[SerializeField] private Dropdown languageDropdown;

		public override void Initialize()
		{
			base.Initialize();
			tabPanel = new UiTabPanel<UiTab>(progressTab, false);
			tabPanel.AddCustomTab(graphicsTab, false);
			tabPanel.AddCustomTab(promoTab, false);
			tabPanel.OnTabSelected = OnTabSelected;
			// Selecting the first tab on open shows the progress content straight away.
			tabPanel.SetSelection(0);

			// Option order equals SupportedLanguages order, which OnLanguageSelect relies on to
			// map the dropdown index back to a language.
			languageDropdown.options = GameData.SupportedLanguages.Select(t => new Dropdown.OptionData {text = t}).ToList();
			languageDropdown.onValueChanged.AddListener(OnLanguageSelect);
		}

		private void OnLanguageSelect(int index)
		{
			GameData.SetLanguage(GameData.SupportedLanguages[index]);
		}

		/// <summary>
		/// Shows only the selected tab's content object and hides the other two.
		/// </summary>
		private void OnTabSelected(IUiData data)
		{
			progressGameObject.SetActiveFast(tabPanel.GetSelectedTab() == progressTab);
			graphicsGameObject.SetActiveFast(tabPanel.GetSelectedTab() == graphicsTab);
			promoGameObject.SetActiveFast(tabPanel.GetSelectedTab() == promoTab);
		}
	}
}
