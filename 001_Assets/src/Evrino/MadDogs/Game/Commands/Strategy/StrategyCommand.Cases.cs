/*
 * Rolls the contents of a case. AddDrop rolls every drop slot of the case template through
 * RollSlot and adds each result to one ItemsWithQuantity. It then grants that drop once through
 * Items.AddReward and returns it. RollSlot first picks a quantity. It pays that quantity out
 * either as a single currency item or spread over a few item templates drawn at random from the
 * slot type's candidates. GetCurrency is asked before GetCandidates, so the currency types never
 * reach GetCandidates, which throws for any type it does not list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Utils;

namespace Evrino.MadDogs.Game.Commands.Strategy
{
	public abstract partial class StrategyCommand
	{
		public static partial class Cases
		{
			public static ItemsWithQuantity AddDrop(CaseTemplate caseTemplate, Random random, ExecutionContext context)
			{
				if (caseTemplate == null) throw new ArgumentNullException("caseTemplate");

				var drop = new ItemsWithQuantity();
				foreach (var slot in caseTemplate.DropSlots)
				{
					drop.Add(RollSlot(slot, random, context));
				}
				Items.AddReward(drop, context);
				return drop;
			}

			public static ItemsWithQuantity RollSlot(CaseDropSlot slot, Random random, ExecutionContext context)
			{
				if (slot == null) throw new ArgumentNullException("slot");
				if (random == null) throw new ArgumentNullException("random");
				if (context == null) throw new ArgumentNullException("context");

				var items = new ItemsWithQuantity();
				// Random.Next excludes its upper bound, hence the +1: QuantityMin 2 and
				// QuantityMax 4 give 2, 3 or 4. A zero or negative roll returns an empty result.
				var quantity = random.Next(slot.QuantityMin, slot.QuantityMax + 1);
				if (quantity <= 0) return items;

				var currency = GetCurrency(slot.Type, context.GameData);
				if (currency != null)
				{
					items.Increment(currency.Id, quantity);
					return items;
				}

				var bag = new MagicBag<ItemTemplate>(16);
				foreach (var candidate in GetCandidates(slot.Type, context.GameData))
				{
					bag.Add(candidate);
				}

				var chosen = new List<ItemTemplate>();
				// A missing, zero or negative Variationality means one template. The loop also
				// ends once bag.Count reaches zero, so chosen may hold fewer than variations
				// entries.
				var variations = Math.Max(1, slot.Variationality ?? 1);
				while (chosen.Count < variations && bag.Count > 0)
				{
					chosen.Add(bag.Pull(random));
				}

				// Deals the quantity round-robin over the chosen templates: 5 units over A and B
				// give A 3 and B 2. With no candidates at all, the result stays empty.
				for (var i = 0; i < quantity && chosen.Count > 0; i++)
				{
					items.Increment(chosen[i % chosen.Count].Id, 1);
				}
				return items;
			}

			private static ItemTemplate GetCurrency(CaseDropType type, GameData gameData)
			{
				switch (type)
				{
					case CaseDropType.Money:
						return gameData.Items.Money;
					case CaseDropType.Gold:
						return gameData.Items.RealMoney;
					case CaseDropType.WeaponParts:
						return gameData.Items.WeaponParts;
					default:
						return null;
				}
			}

			private static IEnumerable<ItemTemplate> GetCandidates(CaseDropType type, GameData gameData)
			{
				IEnumerable<ItemBasedTemplate> templates;
				switch (type)
				{
					case CaseDropType.Playcards:
						templates = gameData.GetPlaycardTemplates(false)
							.Where(t => t.Visibility == PlaycardTemplateVisibility.Default);
						break;
					case CaseDropType.Weapons:
						templates = gameData.GetWeaponTemplates(false);
						break;
					case CaseDropType.Cars:
						templates = gameData.GetCarTemplates(false);
						break;
					case CaseDropType.Talents:
						templates = gameData.GetTalentTemplates(false);
						break;
					default:
						throw new NotSupportedException(string.Format("The drop of {0} is not supported.", type));
				}
				// Only templates that have an item with an UnlockLevel above zero can drop; the
				// query runs lazily when RollSlot enumerates it.
				return templates.Select(t => t.Item).Where(i => i != null && i.UnlockLevel > 0);
			}
		}
	}
}
