/*
 * Contract for one step that produces commands for a given playcard, using the tactical helpers.
 */
using System.Collections.Generic;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Helpers.Tactical
{
	public interface IStep
	{
		IEnumerable<Command> DoStep(EntityInfo playcardInfo, TacticalHelpers tactical);
	}
}
