/*
 * Strategy-layer predicates in the same nullable-bool form as the tactical checks. They return
 * null when the item or process asked about is missing, and otherwise answer yes or no from the
 * player level, owned items or running processes. HasItems is the shared quantity test.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public static partial class StrategyConditions
	{
		public static bool? CouldModifyWeapon(IServiceProvider services, int weaponItemId)
		{
			var entity = services.Resolve<ItemsHelper>().Find(weaponItemId);
			// A missing item, or one without a weapon component, gives null. Otherwise only the
			// player's level against the unlock level decides.
			if (entity == null || !entity.HasComponent<WeaponComponent>()) return null;
			return services.Resolve<PlayerHelper>().Level >= services.Resolve<GameData>().WeaponModificationsSettings.WeaponModificationUnlockLevel;
		}

		public static bool? CouldPurchaseProcessBoost(IServiceProvider services, int processId)
		{
			if (services.Resolve<ProcessesHelper>().Find(processId) == null) return null;
			// The boost cost is priced at the current game time.
			return HasItems(services, services.Resolve<ProcessesHelper>().GetBoostCost(processId, services.Resolve<GameTime>().Ticks));
		}

		// The daily case opens on its own; other cases open a limited number at a time, twice as many with premium.
		public static bool? CouldOpenAnotherCase(IServiceProvider services, int caseItemId)
		{
			var itemsHelper = services.Resolve<ItemsHelper>();
			var gameData = services.Resolve<GameData>();
			var entity = itemsHelper.Find(caseItemId);
			var caseTemplate = entity == null ? null : gameData.FindCaseTemplate(itemsHelper.GetItem(entity).TemplateId);
			if (caseTemplate == null) return null;
			if (caseTemplate.Kind == CaseKind.Daily) return true;

			// Counts the case items inside case-opening processes, skipping ids that no longer
			// resolve and skipping daily cases.
			var opening = services.Resolve<ProcessesHelper>().List(ProcessType.CaseOpening)
				.SelectMany(e => e.GetComponent<ProcessComponent>().InvolvedItemIds)
				.Select(itemsHelper.Find)
				.Where(e => e != null)
				.Select(e => gameData.FindCaseTemplate(itemsHelper.GetItem(e).TemplateId))
				.Count(t => t != null && t.Kind != CaseKind.Daily);
			var hasPremium = services.Resolve<PlayerHelper>().GetPlayer().PremiumExpirationTime > services.Resolve<GameTime>().Ticks;
			// Example: with SimultaneousOpenings 2, a premium player's limit is 4, so 3 cases in
			// progress still allows another.
			var limit = gameData.CaseSettings.SimultaneousOpenings * (hasPremium ? 2 : 1);
			return opening < limit;
		}

		public static bool HasItems(IServiceProvider services, ItemsWithQuantity items)
		{
			if (items == null) throw new ArgumentNullException("items");

			var itemsHelper = services.Resolve<ItemsHelper>();
			foreach (var item in items)
			{
				// Free copies are ignored when counting owned quantities, and an empty requirement
				// always passes.
				if (itemsHelper.GetQuantityIgnoreFree(item.Key) < item.Value) return false;
			}
			return true;
		}
	}
}
