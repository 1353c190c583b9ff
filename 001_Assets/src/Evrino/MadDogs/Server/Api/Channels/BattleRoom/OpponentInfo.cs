/*
 * Describes one battle opponent: account id, display name, team, playcard template ids and car
 * template id. The empty constructor allows blank creation and filling through setters. The full
 * constructor stores the given array reference as it is, without copying.
 */
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class OpponentInfo
	{
		public OpponentInfo()
		{
		}

		public OpponentInfo(string accountId, string name, TeamId team, string[] playcardTemplateIds, string carTemplateId)
		{
			this.AccountId = accountId;
			this.Name = name;
			this.Team = team;
			this.PlaycardTemplateIds = playcardTemplateIds;
			this.CarTemplateId = carTemplateId;
		}

		public string AccountId { get; set; }
		public string Name { get; set; }
		public TeamId Team { get; set; }
		public string[] PlaycardTemplateIds { get; set; }
		public string CarTemplateId { get; set; }
	}
}
