/*
 * Shows the armor bonus of a utility item as a whole number, or hides the label when there is
 * none. Only utility items of the Armor kind are counted. Each Durability owner effect of each
 * bonus is evaluated against a playcard spawned in a mini world, and the results are summed.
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
    public class UiItemArmorEffectComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var itemDataOWner = this.DataOwner as UiItemDataOwner;
            // Non-item owners, owners without a template and any item type other than utility
            // items hide the label.
            if (itemDataOWner == null || itemDataOWner.ItemTemplate == null || itemDataOWner.ItemTemplate.Type != ItemType.UtilityItem)
            {
                this.gameObject.Disable();
                return;
            }

            var displayedLabel = this.GetComponent<UiLabel>();
            var utilityItemTemplate = itemDataOWner.GameData.GetUtilityItemTemplate(itemDataOWner.ItemTemplate.Id);

            if (utilityItemTemplate.Kind == UtilityItemTemplateKind.Armor)
            {
                var bonusArmor = 0f;
                // Effects are evaluated on a copy of the first playcard in the strategy inventory,
                // spawned into the shared mini world, so owner-dependent values use that playcard.
                // First throws when the inventory lists no playcards.
                var playcard = itemDataOWner.GameWorld.Strategy.Items.ListPlaycards().First();
                var playcardComponent = playcard.GetComponent<PlaycardComponent>();
                var miniWorld = UiPlaycardsHelper.GetOrCreateMiniWorld(itemDataOWner.GameData);
                var targetEntity = miniWorld.SpawnPlaycard(itemDataOWner.GameWorld.Strategy, playcardComponent.Id);
                var effectContext = new EffectContext(targetEntity, targetEntity);

                var utilityItemBonuses = utilityItemTemplate.Bonuses;
                foreach (var utilityItemBonusTemplate in utilityItemBonuses)
                {
                    foreach (var ownerEffect in utilityItemBonusTemplate.OwnerEffects)
                    {
                        if (ownerEffect.Attribute == EffectAttribute.Durability)
                        {
                            bonusArmor += ownerEffect.Value(effectContext);
                        }
                    }
                }

                // For example, effects of 12.4 and 3.3 sum to 15.7 and show 16. A sum that rounds
                // to 0 or below hides the object, though the label text is still set.
                // Mathf.RoundToInt sends halves to the even number, so 2.5 shows 2.
                var rounded = Mathf.RoundToInt(bonusArmor);
                this.gameObject.SetActiveFast(rounded > 0);
                displayedLabel.Text = rounded.ToString();
            }
            else
            {
                this.gameObject.Disable();
            }
        }
    }
}
