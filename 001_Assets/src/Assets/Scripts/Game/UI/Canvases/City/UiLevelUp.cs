/*
 * Fills the level-up popup for the player's current level. For playcards, cars and weapons it
 * shows a block with the count and an icon only when some template unlocks at exactly that level,
 * and hides the block otherwise. It also plays the level-up sound and wires the close button,
 * which plays a click sound and destroys the canvas.
 */
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.City
{
	[UiResource("LevelUp/UiLevelUp")]
	[UiBackButtonDisabled]
	[UiTopPanelDisabled]
	public class UiLevelUp : UiCanvas
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Text levelText;

		[SerializeField]
		private GameObject playcardsGameObject;
		[SerializeField]
		private GameObject carsGameObject;
		[SerializeField]
		private GameObject weaponsGameObject;

		[SerializeField]
		private Text playcardsLabel;
		[SerializeField]
		private Text carsLabel;
		[SerializeField]
		private Text weaponsLabel;

		[SerializeField]
		private Image playcardsIcon;
		[SerializeField]
		private Image carsIcon;
		[SerializeField]
		private Image weaponsIcon;

		[SerializeField]
		private Text newPlaycardsAvailableText;

		public override void Initialize()
		{
			base.Initialize();

			int level = GameWorld.Strategy.Player.Level;
			// These queries are deferred, so each Count() and FirstOrDefault() below enumerates
			// the templates again.
			var templatePlaycard = GameData.GetPlaycardTemplates().Where(t => t.Item.UnlockLevel == level);
			var templateCars = GameData.GetCarTemplates().Where(t => t.Item.UnlockLevel == level);
			var templateWeapons = GameData.GetWeaponTemplates().Where(t => t.Item.UnlockLevel == level);

			if (templatePlaycard.Count() > 0)
			{
				playcardsGameObject.Enable();
				playcardsLabel.text = StrategyGameInstance.GameData.LocalizationStrings.PlayerLevelUpPersons(templatePlaycard.Count().ToString());
				// The icon comes from the first matching template only, even when several unlock
				// at this level.
				playcardsIcon.sprite = UiResourcesHelper.Load<Sprite>(templatePlaycard.FirstOrDefault().IconSet.Small.Id);
			}
			else
            {
				playcardsGameObject.Disable();
			}
			if (templateCars.Count() > 0)
			{
				carsGameObject.Enable();
				carsLabel.text = StrategyGameInstance.GameData.LocalizationStrings.PlayerLevelUpCars(templateCars.Count().ToString());
				// Cars use the template's own FrontSmall icon, while weapons below go through
				// Item.IconSet.Small.
				carsIcon.sprite = UiResourcesHelper.Load<Sprite>(templateCars.FirstOrDefault().IconSet.FrontSmall.Id);
			}
			else
            {
				carsGameObject.Disable();
			}
			if (templateWeapons.Count() > 0)
			{
				weaponsGameObject.Enable();
				weaponsLabel.text = StrategyGameInstance.GameData.LocalizationStrings.PlayerLevelUpWeapons(templateWeapons.Count().ToString());
				weaponsIcon.sprite = UiResourcesHelper.Load<Sprite>(templateWeapons.FirstOrDefault().Item.IconSet.Small.Id);
			}
			else
			{
				weaponsGameObject.Disable();
			}

			SoundManager.PlayUiSound(UiSound.PlayerLevelUp);

			// The listener is added on each Initialize call, so it depends on Initialize running
			// once per instance.
			this.closeButton.onClick.AddListener(Close);
			levelText.text = level.ToString();
			newPlaycardsAvailableText.text = this.GameData.LocalizationStrings.LevelUpNewPlaycardsAvailable();
		}

		private void Close()
		{
			SoundManager.PlayUiSound(UiSound.CloseButtonClick);
			Destroy();
		}
	}
}
