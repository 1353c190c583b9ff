/*
 * Request that bundles several game world updates into a single message.
 */
using Evrino.MadDogs.Game.Commands;

namespace Evrino.MadDogs.Server.Api.Channels.PlayerRoom
{
	public sealed class BatchGameWorldUpdatesRequest
	{
		public BatchGameWorldUpdatesRequest()
		{
		}

		/// <summary>
		/// The array reference is stored as given, so later changes the caller makes to it show
		/// through.
		/// </summary>
		public BatchGameWorldUpdatesRequest(GameWorldUpdateRequest[] updates)
		{
			this.Updates = updates;
		}

		public GameWorldUpdateRequest[] Updates { get; set; }
	}
}
