/*
 * A battle-time popup that shows a playcard with its melee and ranged weapon slots as two tabs,
 * and a weapon card for the selected slot. Choosing a slot looks up the owned strategy item whose
 * weapon component matches the tab's. If none is found, the card falls back to the tab's weapon
 * template. The card stays hidden unless it ends up with a template. Choosing an empty slot, or
 * having no selection at all, sends the selection back to SlotToSelect, so one filled slot stays
 * selected.
 */
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiBackButtonDisabled]
	[UiTopPanelDisabled]
	[UiResource("PlaycardInfo/UiPlaycardWeaponManagementBattle")]
	public class UiPlaycardInfoWeaponManagementBattle : UiCanvas
	{
		[SerializeField] private Button closeButton;
		[SerializeField] private UiWeaponTab meleeTab;
		[SerializeField] private UiWeaponTab rangedTab;
		[SerializeField] private UiWeaponDataOwner weaponCard;
		[SerializeField] private UiPlaycardDataOwner playcardDataOwner;
		private UiTabPanel<UiTab> equipedWeaponsTabPanel;
		/// <summary>
		/// Tab index of the slot to keep selected: 0 is melee and 1 is ranged, matching the order
		/// the tabs are added in Initialize.
		/// </summary>
		public int SlotToSelect = 0;

		public override void Initialize()
		{
			base.Initialize();

			// Hidden until a slot with a weapon template has been selected.
			weaponCard.gameObject.Disable();
			closeButton.onClick.AddListener(Destroy);
			equipedWeaponsTabPanel = new UiTabPanel<UiTab>(meleeTab, false);
			equipedWeaponsTabPanel.AddCustomTab(rangedTab, false);
			equipedWeaponsTabPanel.OnTabSelected = OnEquipedItemSelected;
			equipedWeaponsTabPanel.OnClick.AddListener(OnSlotClicked);
		}

		private void OnSlotClicked()
		{
			SoundManager.PlayUiSound(UiSound.WeaponManagementChoiseSlot);
		}

		public void Update()
		{
			// Polled every frame, so whenever the panel has no selected tab it falls back to
			// SlotToSelect.
			if (equipedWeaponsTabPanel.GetSelectedTab() == null)
			{
				equipedWeaponsTabPanel.TrySetSelection (SlotToSelect);
			}
		}

		public void SetPlaycard(Evrino.MadDogs.GameParameters.EntityInfo playcardEntityInfo)
		{
			playcardDataOwner.EntityInfo = playcardEntityInfo;
		}

		private void OnEquipedItemSelected(IUiData data)
		{
			var tab = equipedWeaponsTabPanel.GetSelectedTab();
			if (tab == meleeTab)
			{
				// An empty melee slot can't stay selected. For example, with ranged selected
				// (SlotToSelect 1), clicking an empty melee slot reselects ranged.
				if (meleeTab.DataOwner.ItemTemplate == null)
				{
					equipedWeaponsTabPanel.TrySetSelection(SlotToSelect);
					return;
				}
				SlotToSelect = 0;
			}
			else if (tab == rangedTab)
			{
				if (rangedTab.DataOwner.ItemTemplate == null)
				{
					equipedWeaponsTabPanel.TrySetSelection(SlotToSelect);
					return;
				}
				SlotToSelect = 1;
			}

			// Matches the item entity whose WeaponComponent compares equal to the one held by the
			// tab's data owner, and takes the first match.
			var wdo = tab.GetComponent<UiWeaponDataOwner>();
			var weaponEntity = GameWorld.Strategy.Items.List(e => e.HasComponent<Evrino.MadDogs.Game.Components.Strategy.WeaponComponent>() && e.GetComponent<Evrino.MadDogs.Game.Components.Strategy.WeaponComponent>() == wdo.WeaponComponent).FirstOrDefault();

			weaponCard.Entity = weaponEntity;
			// With no matching owned item, the card shows the tab's template instead.
			if(weaponEntity == null)
				weaponCard.WeaponTemplate=wdo.WeaponTemplate;
			weaponCard.gameObject.SetActive(weaponCard.WeaponTemplate != null);
		}

		/// <summary>
		/// Lets callers refresh the card from its current data after the weapon changes.
		/// </summary>
		public void UpdateWeaponCard()
		{
			weaponCard.OnDataUpdated ();
		}
	}
}
