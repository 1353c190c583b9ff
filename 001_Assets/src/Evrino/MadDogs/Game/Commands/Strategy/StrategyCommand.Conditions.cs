/*
 * More Check predicates, following the same convention: null when the process, item or mission is
 * missing or lacks the expected component, otherwise the answer. The negated forms reuse Not, so
 * null passes through. Find turns a lookup that throws KeyNotFoundException into one that returns
 * null.
 */
using System;
using System.Collections.Generic;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy
{
	public abstract partial class StrategyCommand
	{
		public static partial class Check
		{
			public static bool? ProcessIsNotFinished(IServiceProvider services, int processId)
			{
				return Not(ProcessIsFinished(services, processId));
			}

			public static bool? ProcessTypeIs(IServiceProvider services, int processId, ProcessType processType)
			{
				var entity = services.Resolve<ProcessesHelper>().Find(processId);
				if (entity == null) return null;
				return entity.GetComponent<ProcessComponent>().Type == processType;
			}

			public static bool? ItemTypeIs(IServiceProvider services, int itemId, ItemType itemType)
			{
				var entity = services.Resolve<ItemsHelper>().Find(itemId);
				if (entity == null) return null;
				return services.Resolve<GameData>().GetItemTemplate(entity.GetComponent<ItemComponent>().TemplateId).Type == itemType;
			}

			/// <summary>
			/// A quantity of zero or less is never satisfied. Otherwise this single stack must hold
			/// at least that many, so asking for 5 against a stack of 4 gives false.
			/// </summary>
			public static bool? ItemHasQuantity(IServiceProvider services, int itemId, int quantity)
			{
				var entity = services.Resolve<ItemsHelper>().Find(itemId);
				if (entity == null) return null;
				return quantity > 0 && entity.GetComponent<ItemComponent>().Quantity >= quantity;
			}

			public static bool? CarIsNotInSquad(IServiceProvider services, int carItemId)
			{
				return Not(CarIsInSquad(services, carItemId));
			}

			public static bool? MissionIsAvailable(IServiceProvider services, string missionTemplateId)
			{
				var entity = services.Resolve<MissionsHelper>().Find(missionTemplateId);
				if (entity == null) return null;
				return MissionsFilter.IsAvailable(entity);
			}

			public static bool? MissionIsNotStarted(IServiceProvider services, string missionTemplateId)
			{
				return Not(MissionIsStarted(services, missionTemplateId));
			}

			/// <summary>
			/// Null unless the item exists and is a playcard; the talent must appear in the
			/// playcard's TalentTemplateIds.
			/// </summary>
			public static bool? PlaycardHasTalent(IServiceProvider services, int playcardItemId, string talentTemplateId)
			{
				var entity = services.Resolve<ItemsHelper>().Find(playcardItemId);
				if (entity == null || !entity.HasComponent<PlaycardComponent>()) return null;
				return entity.GetComponent<PlaycardComponent>().TalentTemplateIds.Contains(talentTemplateId);
			}

			/// <summary>
			/// Only KeyNotFoundException becomes null; any other exception from get still
			/// propagates.
			/// </summary>
			internal static T Find<T>(Func<T> get) where T : class
			{
				try
				{
					return get();
				}
				catch (KeyNotFoundException)
				{
					return null;
				}
			}
		}
	}
}
