/*
 * Label showing the percent a weapon modification adds to critical chance. Effect values are
 * evaluated against a mini-world copy of the first strategy playcard, which serves as both context
 * entities. All owner effects with the CriticalChance attribute, across every bonus, are summed.
 * The label shows the sum's excess over 1 as a percent. The object is hidden when no modification
 * item is bound, when the item is a weapon, or when the result is not positive.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using System;
using System.Linq;
using Evrino.MadDogs.Artemis;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Modifications.Effects
{
  [RequireComponent(typeof(UiLabel))]
  public class UiModificationCriticalChanceEffectComponent : UiDataOwnerComponent
  {
    public override void OnDataUpdated()
    {
      var uiWeaponModificationDataOwner = this.DataOwner as UiWeaponModificationDataOwner;
      if (uiWeaponModificationDataOwner == null || uiWeaponModificationDataOwner.ItemTemplate == null || uiWeaponModificationDataOwner.ItemTemplate.Type == ItemType.Weapon)
      {
        this.gameObject.Disable();
        return;
      }
      var uiLabel = this.GetComponent<UiLabel>();
      var valueAdd = 0f;
      var bonuses = uiWeaponModificationDataOwner.ModificationTemplate.Bonuses;
      // First() throws when the strategy holds no playcards.
      Entity playcard = uiWeaponModificationDataOwner.GameWorld.Strategy.Items.ListPlaycards().First();
      PlaycardComponent playcardComponent = playcard.GetComponent<PlaycardComponent>();
      UiPlaycardsHelper.MiniWorld miniWorld = UiPlaycardsHelper.GetOrCreateMiniWorld(uiWeaponModificationDataOwner.GameData);
      EntityInfo playcardInfo = miniWorld.SpawnPlaycard(uiWeaponModificationDataOwner.GameWorld.Strategy, playcardComponent.Id);
      var context = new EffectContext(playcardInfo, playcardInfo);
      foreach (UtilityItemBonusTemplate item in bonuses)
      {
        foreach (EffectTemplate effect in item.OwnerEffects)
        {
          if (effect.Attribute != EffectAttribute.CriticalChance)
            continue;
          var value = effect.Value(context);
          valueAdd = valueAdd + value;
        }
      }
      // The sum is read as a multiplier: 1.05 gives RoundToInt(0.05 * 100) = 5, shown as +5%. A
      // sum of 0 gives -100 and hides the object.
      int increase = Mathf.RoundToInt((valueAdd - 1f) * 100f);
      this.gameObject.SetActiveFast(increase > 0);
      uiLabel.Text = "+" + increase + "%";
    }
  }
}
