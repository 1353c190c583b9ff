using System;
using System.Collections.Generic;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Ai
{
	// Plays the turn of the acting playcard of an AI team with the AI registered for the given type
	// (the rule AI when none is registered).
	public static class TeamAi
	{
		private static readonly Dictionary<AiTypes, ITeamAi> Registered = new Dictionary<AiTypes, ITeamAi>();
		private static readonly ITeamAi Default = new RuleAi();

		public static void RegisterAI(AiTypes type, ITeamAi ai)
		{
			if (ai == null) throw new ArgumentNullException("ai");

			Registered[type] = ai;
		}

		public static void InitAi(AiTypes type)
		{
			Get(type).Init();
		}

		public static void Play(TacticalHelpers tactical, TeamId team, Func<Command, ExecutionResult<Command>> execute, AiTypes type)
		{
			if (tactical == null) throw new ArgumentNullException("tactical");
			if (execute == null) throw new ArgumentNullException("execute");

			var current = tactical.Playcards.GetCurrent();
			if (current == null) return;

			var playcard = EntityInfo.Create(current);
			if (playcard.IsAlive && playcard.Team.Id == team) Get(type).Play(playcard, tactical, execute);
		}

		private static ITeamAi Get(AiTypes type)
		{
			ITeamAi ai;
			return Registered.TryGetValue(type, out ai) ? ai : Default;
		}
	}
}
