/*
 * Button that scraps one unit of the bound weapon modification item. A press reads the scrap yield
 * for one unit, plays a sound, and opens a confirm popup showing that count. Confirming runs
 * Disassemble, which builds a fresh command, checks it, and either executes it or logs the first
 * requirement result. OnDataUpdated shows the button only while that command's fast check passes.
 * Cmd always uses the bound item id with a count of 1.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy.Items;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Assets.Scripts.Game.Sound;
using System.Linq;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Modifications
{
  [RequireComponent(typeof(UiButtonComponent))]
  public class UiModificationDisassembleButtonComponent : UiDataOwnerComponent
  {
    public override void Start()
    {
      base.Start();
      // The Button is fetched directly here; RequireComponent ensures only a UiButtonComponent.
      GetComponent<Button>().onClick.AddListener(ButtonPressed);
    }

    private void ButtonPressed()
    {
      UiItemDataOwner weaponModificationOwner = DataOwner as UiItemDataOwner;
      
      // Only the quantity of the first yield entry is shown; an empty result shows 0.
      int count = GetWeaponModificationScrapItems().Values.FirstOrDefault();
      SoundManager.PlayUiSound(UiSound.ModificationsRemoveButton);
      // Disassemble runs only from the popup's confirm action, and it checks the command again at
      // that point.
      weaponModificationOwner.Canvas.UiManager.PopUpHelper.ConfirmWithIcon(
      DataOwner.GameData.LocalizationStrings.SellConfirmTitle(), "UiIcons/PrimitivesIcons/WeaponPartsColor", string.Empty, count.ToString(),
      Color.white, DataOwner.GameData.LocalizationStrings.DisassembleButtonText(), Disassemble);
    }

    private ItemsWithQuantity GetWeaponModificationScrapItems()
    {
      ItemsHelper itemsHelper = GameWorld.Strategy.Items;
      return itemsHelper.GetWeaponModificationScrapItems((DataOwner as UiItemDataOwner).ItemComponent.Id, 1);
    }

    private void Disassemble()
    {
      var command = Cmd();

      if (command.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
      {
        SoundManager.PlayUiSound(UiSound.TalentsExchangeButtonSuccessful);
        DataOwner.StrategyGameInstance.CommandProcessor.Execute(command);
      }
      else
      {
        Debug.LogWarning(((IRequirementChecker)command.GetCondition()).Check(DataOwner.StrategyGameInstance, true).FirstOrDefault());
      }
    }

    private ScrapWeaponModificationCommand Cmd()
    {
      var command = new ScrapWeaponModificationCommand();
      command.WeaponModificationItemId = (DataOwner as UiItemDataOwner).ItemComponent.Id;
      command.Count = 1;
      return command;
    }

    public override void OnDataUpdated()
    {
      var weaponModificationOwner = this.DataOwner as UiItemDataOwner;
      if (weaponModificationOwner == null || weaponModificationOwner.ItemTemplate == null)
      {
        this.gameObject.Disable();
        return;
      }

      // Visibility uses the same condition that Disassemble checks, so the button hides whenever
      // scrapping one unit is not allowed.
      gameObject.SetActiveFast(Cmd().GetCondition().CheckFast(weaponModificationOwner.StrategyGameInstance));
    }
  }
}
