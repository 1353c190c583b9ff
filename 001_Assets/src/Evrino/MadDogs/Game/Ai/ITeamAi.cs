/*
 * Contract for a team AI that is set up by Init and then asked to play one playcard, sending
 * commands through the given execute function.
 */
using System;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Ai
{
	public interface ITeamAi
	{
		void Init();

		void Play(EntityInfo playcard, TacticalHelpers tactical, Func<Command, ExecutionResult<Command>> execute);
	}
}
