/*
 * Gives every tactical command and check one route to the tactical helpers of the GameWorld
 * registered in the services.
 */
using System;
using Evrino.MadDogs.Game.Helpers.Tactical;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	public abstract partial class TacticalCommand : Command
	{
		protected static TacticalHelpers GetTactical(IServiceProvider services)
		{
			return services.Resolve<GameWorld>().Tactical;
		}
	}
}
