/*
 * Starts a timed process in which a fighter learns the talent held on a talent item. The training
 * template is chosen by how many talents the fighter already has plus one: a fighter with 2
 * talents uses template 3. That count sets both the cost and the duration. The process stores the
 * fighter id first and the talent item id second, and FinishTalentTrainingCommand and IsTraining
 * both read that order. The talent item is moved into the process's occupation and is not removed
 * here. A fighter can run only one training at a time.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Playcards
{
	public sealed class StartTalentTrainingCommand : StrategyCommand
	{
		public int PlaycardItemId { get; set; }

		public int TalentItemId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.PlaycardIsNotBusy, this.PlaycardItemId },
				{ Check.ItemTypeIs, this.TalentItemId, ItemType.Talent },
				{ Check.ItemIsNotOccupied, this.TalentItemId },
				{ PlaycardCanLearnTalent, this.PlaycardItemId, this.TalentItemId },
				{ EnoughtItemsForStartTalentTraining, this.PlaycardItemId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			var playcard = itemsHelper.GetPlaycard(this.PlaycardItemId);
			// Uses the same count + 1 index as GetTraining, so the cost subtracted is the one
			// EnoughtItemsForStartTalentTraining checked.
			var training = context.GameData.GetTalentTrainingTemplate(playcard.TalentTemplateIds.Count + 1);
			Items.SubtractCost(training.CostOfTraining.ToItems(), context);

			var talent = Items.TakeInstance(this.TalentItemId, context).GetComponent<ItemComponent>();
			var processId = context.Resolve<ProcessesHelper>().GetNextProcessId();
			var startTime = context.Time.Ticks;
			// The end time is the start plus the template's training time, both in game ticks; the
			// item ids go in the order [fighter, talent].
			var processEntity = EntityWorldUtils.CreateProcess(context.GameWorld.World, processId, ProcessType.TalentTraining, startTime, startTime + training.Time.Ticks, new[] { playcard.Id, talent.Id });
			var process = processEntity.GetComponent<ProcessComponent>();
			// The talent template id is stored on the component and in Parameters under
			// "TemplateId".
			process.TemplateId = talent.TemplateId;
			process.Parameters["TemplateId"] = talent.TemplateId;
			// Occupying the talent item with this process id keeps it from passing
			// ItemIsNotOccupied checks while training runs.
			Items.ChangeInstanceOccupation(talent.Id, Occupation.Process, context, processId);

			context.Events.Add(new ProcessStartedEvent(process.Id, process.Type, process.StartTime, process.EndTime, process.InvolvedItemIds.ToArray()));
			context.Events.Add(new TalentTrainingProcessStartedEvent(playcard.Id, talent.TemplateId, process.Id));
		}

		internal static bool IsTraining(IServiceProvider services, int playcardItemId)
		{
			// Reads only the first involved id, which is the fighter in talent training processes.
			return services.Resolve<ProcessesHelper>().List(ProcessType.TalentTraining)
				.Any(e => e.GetComponent<ProcessComponent>().InvolvedItemIds.FirstOrDefault() == playcardItemId);
		}

		private static bool? PlaycardCanLearnTalent(IServiceProvider services, int playcardItemId, int talentItemId)
		{
			var itemsHelper = services.Resolve<ItemsHelper>();
			var playcardEntity = itemsHelper.Find(playcardItemId);
			var talentEntity = itemsHelper.Find(talentItemId);
			// Null is returned when either item is missing or the first item is not a fighter.
			if (playcardEntity == null || talentEntity == null || !playcardEntity.HasComponent<PlaycardComponent>()) return null;

			var playcard = playcardEntity.GetComponent<PlaycardComponent>();
			// The talent must be new to the fighter and no training may be running. A template
			// must exist for the next talent count, so the number of templates caps how many
			// talents a fighter can learn.
			return !playcard.TalentTemplateIds.Contains(talentEntity.GetComponent<ItemComponent>().TemplateId)
				&& !IsTraining(services, playcardItemId)
				&& GetTraining(services, playcard) != null;
		}

		private static bool? EnoughtItemsForStartTalentTraining(IServiceProvider services, int playcardItemId)
		{
			var entity = services.Resolve<ItemsHelper>().Find(playcardItemId);
			if (entity == null || !entity.HasComponent<PlaycardComponent>()) return null;

			var training = GetTraining(services, entity.GetComponent<PlaycardComponent>());
			// Having no template for the next talent count gives null here; PlaycardCanLearnTalent
			// turns the same case into false.
			if (training == null) return null;
			return StrategyConditions.HasItems(services, training.CostOfTraining.ToItems());
		}

		private static TalentTrainingTemplate GetTraining(IServiceProvider services, PlaycardComponent playcard)
		{
			var gameData = services.Resolve<GameData>();
			return Check.Find(() => gameData.GetTalentTrainingTemplate(playcard.TalentTemplateIds.Count + 1));
		}
	}
}
