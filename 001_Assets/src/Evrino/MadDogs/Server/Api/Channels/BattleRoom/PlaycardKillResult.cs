using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class PlaycardKillResult
	{
		public int KillerId { get; set; }
		public TeamId KillerTeamId { get; set; }
		public string KillWeaponTemplateId { get; set; }
		public string KillUtilityItemTemplateId { get; set; }
		public string VictimTemplateId { get; set; }
		public TeamId VictimTeamId { get; set; }
		public string VictimWeaponTemplateId { get; set; }
		public bool VictimIsPlaycard { get; set; }
		public bool VictimIsStuff { get; set; }
	}
}
