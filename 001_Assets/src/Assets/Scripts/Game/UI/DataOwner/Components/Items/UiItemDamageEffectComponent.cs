/*
 * Shows how much damage a utility item deals, for the Damage and EnemyDecline kinds only. Every
 * effect of every ability granted by the item's bonuses is evaluated against a playcard spawned in
 * a mini world. Only negative values count, and they are added as their magnitude. The total is
 * rounded and shown, or the object is hidden when it rounds to zero.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    [RequireComponent(typeof(UiLabel))]
    public class UiItemDamageEffectComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var utilityItem = this.DataOwner as UiItemDataOwner;
            if (utilityItem == null || utilityItem.ItemTemplate == null || utilityItem.ItemTemplate.Type != ItemType.UtilityItem)
            {
                this.gameObject.Disable();
                return;
            }

            var utilityItemTemplate = utilityItem.GameData.GetUtilityItemTemplate(utilityItem.ItemTemplate.Id);
            if (utilityItemTemplate.Kind == UtilityItemTemplateKind.Damage || utilityItemTemplate.Kind == UtilityItemTemplateKind.EnemyDecline)
            {
                var damage = 0f;

                var utilityItemBonusTemplates = utilityItemTemplate.Bonuses;
                // The first playcard in the inventory is spawned as both source and target of the
                // effect context. First throws when the inventory has no playcards.
                var playcard = utilityItem.GameWorld.Strategy.Items.ListPlaycards().First();
                var playcardComponent = playcard.GetComponent<PlaycardComponent>();
                var miniWorld = UiPlaycardsHelper.GetOrCreateMiniWorld(utilityItem.GameData);
                var targetEntity = miniWorld.SpawnPlaycard(utilityItem.GameWorld.Strategy, playcardComponent.Id);
                var effectContext = new EffectContext(targetEntity, targetEntity);

                foreach (var utilityItemBonusTemplate in utilityItemBonusTemplates)
                {
                    foreach (var abilityTemplate in utilityItemBonusTemplate.GrantedAbilities)
                    {
                        foreach (var effectTemplate in abilityTemplate.Effects)
                        {
                            var value = effectTemplate.Value(effectContext);
                            // Positive values are ignored: effects of -10, +5 and -2.6 give 12.6,
                            // shown as 13.
                            if (value < 0)
                            {
                                damage = damage + Math.Abs(value);
                            }
                        }
                    }
                }

                var roundedDamage = Mathf.RoundToInt(damage);
                // The label text is written even when the object is being hidden.
                this.gameObject.SetActiveFast(roundedDamage > 0);
                this.GetComponent<UiLabel>().Text = roundedDamage.ToString();
            }
            else
            {
                this.gameObject.Disable();
            }
        }
    }
}
