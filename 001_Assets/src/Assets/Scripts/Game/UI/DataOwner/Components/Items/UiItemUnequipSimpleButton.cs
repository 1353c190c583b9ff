/*
 * Button on an equipped item that sends an unequip command for it. Start hooks the click handler.
 * On click, the item's type picks the slot to clear: melee or secondary for weapons, skill for
 * powers. The playcard id comes from the nearest parent UiPlaycardDataOwner, and the command runs
 * only if its condition passes the fast check; otherwise the first requirement result is logged.
 * OnDataUpdated keeps the button interactable only while the item is reported as equipped.
 */
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.GameParameters;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
  [RequireComponent(typeof(Button))]
  public class UiItemUnequipSimpleButton : UiDataOwnerComponent
  {
    public override void Start()
    {
      base.Start();
      // Registered once in Start, so each click calls OnButtonClicked a single time.
      // RequireComponent guarantees the Button exists.
      base.GetComponent<Button>().onClick.AddListener(new UnityAction(this.OnButtonClicked));
    }

    private void OnButtonClicked()
    {
      UiItemDataOwner dataOwner = (UiItemDataOwner) this.DataOwner;
      if (dataOwner == null || dataOwner.ItemComponent == null)
        return;
      ItemSlot targetSlot;
      // Weapons map to one of two slots by the template's melee flag; for example, a non-melee
      // weapon yields ItemSlot.WeaponSecondary. Any item type other than Weapon or Power throws.
      if (dataOwner.ItemTemplate.Type == ItemType.Weapon)
      {
        WeaponTemplate weaponTemplate = dataOwner.GameData.GetWeaponTemplate(dataOwner.ItemComponent.TemplateId);
        targetSlot = !weaponTemplate.IsMelee() ? ItemSlot.WeaponSecondary : ItemSlot.WeaponMelee;
      }
      else if (dataOwner.ItemTemplate.Type == ItemType.Power)
        targetSlot = ItemSlot.Skill;
      else
        throw new ArgumentOutOfRangeException(string.Format("Equiped item is strange"));
      UnequipItemCommand unequipItemCommand = new UnequipItemCommand() { PlaycardItemId = this.GetComponentInParent<UiPlaycardDataOwner>().PlaycardComponent.Id, Slot = targetSlot };
      // CheckFast gates execution. On failure, the full Check is run only to get a result for the
      // warning, and the command is not executed.
      if (unequipItemCommand.GetCondition().CheckFast(this.DataOwner.StrategyGameInstance))
      {
        SoundManager.PlayUiSound(UiSound.WeaponManagementEquipItem);
        this.DataOwner.StrategyGameInstance.CommandProcessor.Execute<UnequipItemCommand>(unequipItemCommand);
      }
      else
      {
        RequirementCheckResult checkResult = unequipItemCommand.GetCondition().Check(this.DataOwner.StrategyGameInstance, true).FirstOrDefault();
        Debug.LogWarning("Something WRONG  " + checkResult);
      }
    }

    public override void OnDataUpdated()
    {
      UiItemDataOwner uiItemDataOwner = this.DataOwner as UiItemDataOwner;
      if (uiItemDataOwner == null || uiItemDataOwner.ItemComponent == null)
        return;
      bool? nullable = StrategyCommand.Check.ItemIsEquipped(uiItemDataOwner.StrategyGameInstance, uiItemDataOwner.ItemComponent.Id);
      // A null result from ItemIsEquipped counts as not equipped, so the button is disabled unless
      // the check returns true.
      this.GetComponent<Button>().interactable = nullable.HasValue && nullable.Value;
    }
  }
}
