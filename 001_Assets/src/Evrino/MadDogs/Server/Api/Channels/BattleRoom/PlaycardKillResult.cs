/*
 * Records who killed whom in a battle: the killer's id and team, the weapon or utility item
 * template that made the kill, and the victim's template, team, weapon and kind. FromDeathCause
 * builds it from the dying entity's info and the lethal effect. It resolves the game world from
 * the service provider and looks up killers by numeric entity id through FindEntity.
 */
using System;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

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

		// The killer is the playcard in the source chain of the effect that left the victim's health at zero; for stuff
		// (mines, traps, C4) it is the playcard that planted it. Null when no playcard caused the death.
		public static PlaycardKillResult FromDeathCause(EntityInfo victim, Effect effect, IServiceProvider services)
		{
			if (victim == null) throw new ArgumentNullException("victim");
			if (effect == null) throw new ArgumentNullException("effect");

			// An effect without a source chain cannot credit anyone, so no result is built; unlike
			// null arguments, this case does not throw.
			var source = effect.Source;
			if (source == null) return null;

			var gameWorld = services.Resolve<GameWorld>();
			var tactical = gameWorld.Tactical;
			var killer = FindEntity(gameWorld.World, source.FirstOrDefault(IdentityType.Playcard));
			if (killer == null)
			{
				// When the chain holds no playcard, this falls back to its first entity identity.
				// If that entity is stuff, the kill goes to the playcard whose id equals the
				// stuff's OwnerId; otherwise killer stays null.
				var stuff = FindEntity(gameWorld.World, source.FirstOrDefault(IdentityType.Entity));
				var stuffInfo = stuff == null ? null : EntityInfo.Create(stuff);
				killer = stuffInfo == null || stuffInfo.Stuff == null ? null : tactical.Playcards.Find(stuffInfo.Stuff.OwnerId);
			}
			if (killer == null) return null;

			var killerInfo = EntityInfo.Create(killer);
			var weapon = source.FirstOrDefault(IdentityType.WeaponTemplate);
			var utility = source.FirstOrDefault(IdentityType.Utility);
			// The ranged weapon takes priority over the melee one; the cast gives both branches of
			// the conditional the same type.
			var victimWeapon = victim.RangedWeapon != null ? (WeaponComponent)victim.RangedWeapon : victim.MeleeWeapon;
			return new PlaycardKillResult
			{
				KillerId = killer.Id,
				KillerTeamId = killerInfo.Team,
				KillWeaponTemplateId = weapon == null ? null : weapon.TemplateId,
				KillUtilityItemTemplateId = utility == null ? null : utility.TemplateId,
				VictimTemplateId = victim.TemplateId,
				VictimTeamId = victim.Team,
				VictimWeaponTemplateId = victimWeapon == null ? null : victimWeapon.TemplateId,
				VictimIsPlaycard = victim.IsPlaycard,
				VictimIsStuff = victim.Stuff != null
			};
		}

		private static Artemis.Entity FindEntity(Artemis.EntityWorld world, Identity identity)
		{
			int id;
			// Only numeric ids resolve: "42" looks up entity 42, while a null identity or text
			// such as "abc" gives null.
			return identity != null && int.TryParse(identity.Id, out id) ? world.GetEntity(id) : null;
		}
	}
}
