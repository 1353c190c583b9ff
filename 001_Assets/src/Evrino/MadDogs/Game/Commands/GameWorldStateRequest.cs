/*
 * Request for the game world state, carrying the last revision the caller knows and whether this
 * is initial loading.
 */
namespace Evrino.MadDogs.Game.Commands
{
	public sealed class GameWorldStateRequest
	{
		public string LastKnownRevision { get; set; }
		public bool IsInitialization { get; set; }

		public override string ToString()
		{
			return string.Format("GameWorldStateRequest, last known revision '{0}', initialization: {1}", this.LastKnownRevision, this.IsInitialization);
		}
	}
}
