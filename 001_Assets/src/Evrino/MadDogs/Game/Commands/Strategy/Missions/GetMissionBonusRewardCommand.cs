/*
 * Grants the extra reward for the last won mission, which the player can take only once. The
 * reward is drawn from the last mission's reward table through CompleteMissionCommand.RollReward,
 * and a flag on the player blocks a second claim until something clears it.
 */
using System;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Missions
{
	// The bonus after a won battle (VIP or a watched video) is one more roll of the mission's reward table.
	public sealed class GetMissionBonusRewardCommand : StrategyCommand
	{
		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ MissionBonusRewardIsNotReceived },
				{ LastMissionIsWon }
			};
		}

		/// <summary>
		/// The flag is set before the reward is added, so a repeat of this command fails
		/// MissionBonusRewardIsNotReceived whatever AddReward does.
		/// </summary>
		protected override void Commit(ExecutionContext context)
		{
			var player = context.Resolve<PlayerHelper>().GetPlayer();
			var reward = CompleteMissionCommand.RollReward(context.GameData.GetMissionTemplate(player.LastMissionTemplateId), context);
			player.MissionBonusRewardIsReceived = true;
			Items.AddReward(reward, context);
		}

		private static bool? MissionBonusRewardIsNotReceived(IServiceProvider services)
		{
			return !services.Resolve<PlayerHelper>().GetPlayer().MissionBonusRewardIsReceived;
		}

		private static bool? LastMissionIsWon(IServiceProvider services)
		{
			// A non-null LastMissionTemplateId counts as "won"; Commit relies on it to look up the
			// template.
			return services.Resolve<PlayerHelper>().GetPlayer().LastMissionTemplateId != null;
		}
	}
}
