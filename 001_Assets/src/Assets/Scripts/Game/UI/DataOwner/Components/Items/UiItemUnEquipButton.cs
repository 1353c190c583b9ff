/*
 * Unequips the item from the playcard on the nearest parent UiPlaycardDataOwner, and shows itself
 * only while the item is equipped. A click works out the slot from the item type. It refuses with
 * an informational popup when that playcard's entity has an OccupationComponent, and otherwise
 * runs the unequip command once its condition check passes.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;
using BuyButton = Assets.Scripts.Game.UI.Common.Buttons.BuyButton;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
	[RequireComponent(typeof(Button))]
	public class UiItemUnEquipButton : UiDataOwnerComponent
	{
		public override void Start()
		{
			base.Start();
			GetComponent<Button>().onClick.AddListener(OnEquipClicked);
		}

		private void OnEquipClicked()
		{
			// Weapons go to the melee or ranged wear slot according to their weapon template,
			// Utility items go to the Utility slot, and any other type throws.
			ItemSlot slot;
			var itemDataOwner = (UiItemDataOwner) DataOwner;
			if (itemDataOwner.ItemTemplate.Type == ItemType.Weapon)
			{
				var weaponTemplate = itemDataOwner.GameData.GetWeaponTemplate(itemDataOwner.ItemComponent.TemplateId);
				slot = weaponTemplate.IsMelee()
					? ItemSlot.WeaponMeeleeWear
					: ItemSlot.WeaponRangeWear;
			}
			else if (itemDataOwner.ItemTemplate.Type == ItemType.Utility)
			{
				slot = ItemSlot.Utility;
			}
			else
			{
				throw new System.ArgumentOutOfRangeException("Equiped item is strange");
			}

		    var playcardComponent = GetComponentInParent<UiPlaycardDataOwner>().PlaycardComponent;

			var unequip = new Evrino.MadDogs.Game.Commands.Strategy.Playcards.UnequipItemCommand
			{
				PlaycardItemId = playcardComponent.Id,
				Slot = slot
			};

		    // The playcard item is fetched by id and its entity is then found by template id
		    // through UiPlaycardsHelper; any missing step skips the occupation check and goes on
		    // to unequip.
		    var playcard = StrategyGameInstance.GameWorld.Strategy.Items.GetPlaycard(playcardComponent.Id);
            if (playcard != null)
            {
                var playcardEntity = UiPlaycardsHelper.GetPlaycardEntity(GameWorld.Strategy.Items, playcard.TemplateId);
                if (playcardEntity != null)
                {
                    var occupationComponent = playcardEntity.GetComponent<OccupationComponent>();
                    if (occupationComponent != null)
                    {
                        SoundManager.PlayUiSound(UiSound.DiscardDrag);
                        var popUpConfirm = DataOwner.Canvas.UiCanvasManager.GetOrCreatePopup<Canvases.UiConfirm>();

                        popUpConfirm.Title = DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidTitle();
                        popUpConfirm.Message = DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidDescription();
                        // The popup's only button is a red close button with a null callback, and
                        // the early return means nothing is unequipped.
                        popUpConfirm.AddTextButton(BuyButton.UiButtonStyleEnum.Red,
                            DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidCloseButton(), null, UiSound.CancelButton);
                        return;
                    }
                }
            }

			if (unequip.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
			{
				SoundManager.PlayUiSound(UiSound.WeaponManagementUnequipItem);
				DataOwner.StrategyGameInstance.CommandProcessor.Execute(unequip);
			}
			else
			{
				// A failed condition only logs the first failed check; nothing is changed.
				Debug.LogWarning("Something WRONG  " + unequip.GetCondition().Check(DataOwner.StrategyGameInstance).FirstOrDefault());
			}
		}

		public override void OnDataUpdated()
		{
			var dataOwner = DataOwner as UiItemDataOwner;

 

			if (dataOwner == null || dataOwner.ItemComponent == null)
			{
				gameObject.Disable();
				return;
			}
            
            // Visibility follows the equipped check, and a null result hides the button.
            var isItemEquiped = StrategyCommand.Check.ItemIsEquipped(dataOwner.StrategyGameInstance, dataOwner.ItemComponent.Id).GetValueOrDefault();
            gameObject.SetActiveFast(isItemEquiped);
        }
	}

    
}
