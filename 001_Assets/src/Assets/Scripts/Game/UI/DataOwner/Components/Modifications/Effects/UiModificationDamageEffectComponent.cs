/*
 * Label showing the signed percent a weapon modification adds to damage. Effect values are
 * evaluated against a mini-world copy of the first strategy playcard. DamageAdd owner effects from
 * all bonuses are summed as fractions and scaled to percent. The object is hidden when no
 * modification item is bound, when the item is a weapon, or when the rounded total is zero.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using System.Linq;
using Evrino.MadDogs.Artemis;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Modifications.Effects
{
  [RequireComponent(typeof(UiLabel))]
  public class UiModificationDamageEffectComponent : UiDataOwnerComponent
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
      ReadOnlyList<UtilityItemBonusTemplate> bonuses = uiWeaponModificationDataOwner.ModificationTemplate.Bonuses;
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
          if (effect.Attribute != EffectAttribute.DamageAdd)
            continue;
          // Abs times Sign equals the value times 100 with its sign kept; for example, -0.1
          // becomes -10. The effect value is evaluated twice per effect.
          var value = Mathf.Abs(effect.Value(context) * 100f);
          valueAdd = valueAdd + (Mathf.Sign(effect.Value(context)) * value);
        }
      }
      // No 1 is subtracted here, unlike the multiplier labels: effects of 0.25 and -0.1 sum to 15,
      // shown as +15%. A total of -10 shows as -10%, since only positive totals get a plus sign.
      int increase = Mathf.RoundToInt(valueAdd);
      this.gameObject.SetActiveFast(increase != 0);
      uiLabel.Text = (increase > 0 ? "+" : "") + increase + "%";
    }
  }
}
