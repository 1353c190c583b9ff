/*
 * Raises a fighter one level by spending copies of the same fighter. The level template for the
 * current level gives the number of copies needed and the hit point multiplier. A fighter has a
 * next level only if a template exists for its current level. One copy is always kept, because the
 * stack itself is the fighter being upgraded.
 */
using System;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Playcards
{
	public sealed class UpgradePlaycardCommand : StrategyCommand
	{
		public int PlaycardItemId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.PlaycardIsNotBusy, this.PlaycardItemId },
				{ PlaycardCanBeUpgraded, this.PlaycardItemId },
				{ EnoughPlaycardsForUpgrade, this.PlaycardItemId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			var entity = itemsHelper.Get(this.PlaycardItemId);
			var item = itemsHelper.GetItem(entity);
			var playcard = itemsHelper.GetPlaycard(entity);
			// The template is read for the old level, before the increment below.
			var levelTemplate = context.GameData.GetPlaycardLevelTemplate(playcard.Level);

			item.Quantity -= levelTemplate.PlaycardsForUpgrade;
			// The event carries the change as a negative number and the template's total quantity
			// after it.
			context.Events.Add(new ItemsChangedEvent(item.TemplateId, -levelTemplate.PlaycardsForUpgrade, itemsHelper.GetQuantity(item.TemplateId)));

			var oldLevel = playcard.Level;
			playcard.Level++;
			// Hit points are scaled by the old level's multiplier and rounded: 100 × 1.15 gives
			// 115. Math.Round rounds halves to even, so 102.5 becomes 102.
			playcard.HitPoints = (int)Math.Round(playcard.HitPoints * levelTemplate.HitpointBonusMultiplier);
			context.Events.Add(new PlaycardUpgradedEvent(playcard.Id, oldLevel, playcard.Level));
		}

		private static bool? PlaycardCanBeUpgraded(IServiceProvider services, int playcardItemId)
		{
			var playcard = GetPlaycard(services, playcardItemId);
			if (playcard == null) return null;
			// There is no template for the top level, so the check fails there.
			return services.Resolve<GameData>().FindPlaycardLevelTemplate(playcard.Level) != null;
		}

		private static bool? EnoughPlaycardsForUpgrade(IServiceProvider services, int playcardItemId)
		{
			var playcard = GetPlaycard(services, playcardItemId);
			if (playcard == null) return null;
			var levelTemplate = services.Resolve<GameData>().FindPlaycardLevelTemplate(playcard.Level);
			if (levelTemplate == null) return null;
			// Subtracting one keeps the upgraded copy: with 5 held and 4 needed, 5 − 1 = 4 passes
			// and leaves 1.
			return services.Resolve<ItemsHelper>().GetItem(playcardItemId).Quantity - 1 >= levelTemplate.PlaycardsForUpgrade;
		}

		private static PlaycardComponent GetPlaycard(IServiceProvider services, int playcardItemId)
		{
			var entity = services.Resolve<ItemsHelper>().Find(playcardItemId);
			return entity == null ? null : entity.GetComponent<PlaycardComponent>();
		}
	}
}
