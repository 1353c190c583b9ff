/*
 * Event carrying one kill in a mission: killer and victim templates and weapon types, whether the
 * victim is stuff, whether it was a friendly kill, the weapon or utility item template used, and
 * the mission's victory flag.
 */
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class MissionKillEvent : IEvent
	{
		public MissionKillEvent()
		{
		}

		/// <summary>
		/// Nine positional arguments, several of them strings in a row: the victory flag, then
		/// killer fields, then victim fields, then the two kill flags, then weapon and utility item
		/// ids.
		/// </summary>
		public MissionKillEvent(bool isVictory, string killerTemplateId, WeaponType killerWeaponType, string victimTemplateId, WeaponType victimWeaponType, bool victimIsStuff, bool isFriendlyKill, string killWeaponTemplateId, string killUtilityItemTemplateId)
		{
			this.IsVictory = isVictory;
			this.KillerTemplateId = killerTemplateId;
			this.KillerWeaponType = killerWeaponType;
			this.VictimTemplateId = victimTemplateId;
			this.VictimWeaponType = victimWeaponType;
			this.VictimIsStuff = victimIsStuff;
			this.IsFriendlyKill = isFriendlyKill;
			this.KillWeaponTemplateId = killWeaponTemplateId;
			this.KillUtilityItemTemplateId = killUtilityItemTemplateId;
		}

		public bool IsVictory { get; set; }
		public string KillerTemplateId { get; set; }
		public WeaponType KillerWeaponType { get; set; }
		public string VictimTemplateId { get; set; }
		public WeaponType VictimWeaponType { get; set; }
		public bool VictimIsStuff { get; set; }
		public bool IsFriendlyKill { get; set; }
		/// <summary>
		/// KillWeaponTemplateId and KillUtilityItemTemplateId are separate strings; nothing here
		/// requires exactly one of them to be set.
		/// </summary>
		public string KillWeaponTemplateId { get; set; }
		public string KillUtilityItemTemplateId { get; set; }

		public override string ToString()
		{
			return string.Format("MissionKillEvent IsVictory: {0}, KillerTemplateId: {1}, KillerWeaponType: {2}, VictimTemplateId: {3}, VictimWeaponType: {4}, VictimIsStuff: {5}, IsFriendlyKill: {6}, KillWeaponTemplateId: {7}, KillUtilityItemTemplateId: {8}", this.IsVictory, this.KillerTemplateId, this.KillerWeaponType, this.VictimTemplateId, this.VictimWeaponType, this.VictimIsStuff, this.IsFriendlyKill, this.KillWeaponTemplateId, this.KillUtilityItemTemplateId);
		}
	}
}
