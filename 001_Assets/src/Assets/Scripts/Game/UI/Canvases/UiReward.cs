/*
 * Presents mission rewards one at a time. SetRewards merges the incoming item-id-to-count pairs
 * into a dictionary that persists between calls. It then restarts an enumerator over that
 * dictionary and shows the first entry. Each press of searchReward advances to the next entry, and
 * the canvas is destroyed once the entries run out. UpdateData draws the "n/max" counter, the
 * stacked backgrounds for rewards still to come, and the count text. It also activates the one
 * data owner that matches the item's type.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.DataOwner.Components.Weapons;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiTopPanelDisabled]
	[UiBackButtonDisabled]
	[UiResource("MissionComplete/UiReward")]
	public class UiReward : UiCanvas
	{
		[SerializeField] private Button searchReward;
		[SerializeField] private Text counterText;
		[SerializeField] private Text itemCountText;

		[SerializeField] private UiPlaycardDataOwner playcard;
		[SerializeField] private UiCarDataOwner car;
		[SerializeField] private UiItemDataOwner item;
		[SerializeField] private UiItemDataOwner talentDataOwner;
		[SerializeField] private UiWeaponDataOwner weaponDataOwner;
		[SerializeField] private UiWeaponModificationsListComponent weaponModificationsListComponent;
		[SerializeField] private GameObject back2;
		[SerializeField] private GameObject back3;

		private int maxCount;
		private int currentCount;
		/// <summary>
		/// Keyed by item template id, with an amount as the value. It accumulates across every
		/// SetRewards call on this canvas.
		/// </summary>
		private Dictionary<string, int> rewardItems = new Dictionary<string, int>();
		/// <summary>
		/// Dictionary's enumerator is a struct, so it is kept in a field to let each MoveNext
		/// advance the stored position. It is recreated in SetRewards because changing rewardItems
		/// invalidates it.
		/// </summary>
		private Dictionary<string, int>.Enumerator enumerator;

		public void SetRewards(Dictionary<string, int> items)
		{
			// Analytics sees the incoming set before RealMoney is dropped below.
			UiManager.AnaliticsController.RewardsToShow(items);

			// A RealMoney entry is kept only from the first call that brings it; later ones are
			// removed from the caller's dictionary rather than merged.
			if (items.ContainsKey("RealMoney") && rewardItems.ContainsKey("RealMoney"))
			{
				items.Remove("RealMoney");
			}

			foreach (var pair in items)
			{
				rewardItems.AddOrIncrement(pair.Key, pair.Value);
			}

			// maxCount counts distinct keys. Because the enumerator restarts from the beginning, a
			// second SetRewards call also re-shows rewards that were already shown.
			maxCount = rewardItems.Count;
			currentCount = 0;
			enumerator = rewardItems.GetEnumerator();

			// An empty reward set closes the canvas immediately.
			if (enumerator.MoveNext())
			{
				UpdateData(enumerator.Current);
			}
			else
			{
				Destroy();
			}
		}

		private void UpdateData(KeyValuePair<string, int> pair)
		{
			currentCount++;
			if (currentCount > maxCount)
			{
				Destroy();
				return;
			}
			// With three rewards, the second shows "2/3", with "/3" in grey. A single reward shows
			// no counter.
			counterText.text = maxCount != 1 ? currentCount + UiColorHelper.AddHtmlColorCode("/" + maxCount, "6E6E6EFF".GetColorByHexCode()) : string.Empty;

			// Stacked card backs show how many rewards remain. With three rewards, both backs show
			// on the first, only back2 on the second, and none on the last.
			back3.gameObject.SetActiveFast(maxCount - currentCount >= 2);
			back2.gameObject.SetActiveFast(maxCount - currentCount >= 1);

			itemCountText.text = pair.Value <= 1 ? string.Empty : "X " + pair.Value;

			var itemTemplate = GameData.GetItemTemplate(pair.Key);

			// Takes the last owned weapon item for this template id. If one exists, its template
			// and modifications are shown; otherwise the modifications list is hidden and
			// weaponTemplate stays null.
			var lastWeapon = this.StrategyGameInstance.GameWorld.Strategy.Items.ListWeapons(itemTemplate.Id).LastOrDefault();
			WeaponTemplate weaponTemplate = null;
			if (lastWeapon != null)
			{
				var weaponComponent = this.StrategyGameInstance.GameWorld.Strategy.Items.GetWeapon(lastWeapon);
				if (weaponComponent != null)
				{
					weaponModificationsListComponent.gameObject.Enable();
					weaponTemplate = GameData.GetWeaponTemplate(weaponComponent.TemplateId);
					weaponDataOwner.WeaponTemplate = weaponTemplate;
					weaponModificationsListComponent.ManualAddModifications(this.StrategyGameInstance.GameData, weaponComponent.WeaponModificationTemplateIds);
				}
				else
				{
					weaponModificationsListComponent.gameObject.Disable();
				}
			}
			else
			{
				weaponModificationsListComponent.gameObject.Disable();
			}

			// Exactly one owner is active for any type; the generic item owner covers every type
			// not listed.
			playcard.gameObject.SetActiveFast(itemTemplate.Type == ItemType.Playcard);
			weaponDataOwner.gameObject.SetActiveFast(itemTemplate.Type == ItemType.Weapon);
			car.gameObject.SetActiveFast(itemTemplate.Type == ItemType.Car);
			item.gameObject.SetActiveFast(itemTemplate.Type != ItemType.Playcard && itemTemplate.Type != ItemType.Car && itemTemplate.Type != ItemType.MeleeWeaponTalent && itemTemplate.Type != ItemType.RangedWeaponTalent && itemTemplate.Type != ItemType.Weapon);
			talentDataOwner.gameObject.SetActiveFast(itemTemplate.Type == ItemType.RangedWeaponTalent || itemTemplate.Type == ItemType.MeleeWeaponTalent);

			switch (itemTemplate.Type)
			{
				case ItemType.Playcard:
					// Prefers the owned playcard entity and uses only the template when the player
					// owns none.
					playcard.Entity = GameWorld.Strategy.Items.List(pair.Key).FirstOrDefault();
					if (playcard.Entity == null)
					{
						playcard.PlaycardTemplate = GameData.GetPlaycardTemplate(pair.Key);
					}
					break;

				case ItemType.Car:
					car.CarTemplate = GameData.GetCarTemplate(pair.Key);
					break;

				case ItemType.Weapon:
					// Uses the template found from the owned weapon above, which is null when no
					// such weapon exists.
					weaponDataOwner.WeaponTemplate = weaponTemplate;
					break;

				case ItemType.MeleeWeaponTalent:
				case ItemType.RangedWeaponTalent:
					talentDataOwner.ItemTemplate = itemTemplate;
					break;

				default:
					item.ItemTemplate = itemTemplate;
					break;
			}
		}

		public override void Initialize()
		{
			base.Initialize();
			searchReward.onClick.AddListener(OnSearchClicked);
		}

		private void OnSearchClicked()
		{
			// Continue and close play different sounds; the last press destroys the canvas.
			if (enumerator.MoveNext())
			{
				SoundManager.PlayUiSound(UiSound.ContinueButton);
				UpdateData(enumerator.Current);
			}
			else
			{
				SoundManager.PlayUiSound(UiSound.CloseButtonClick);
				Destroy();
			}
		}
	}
}
