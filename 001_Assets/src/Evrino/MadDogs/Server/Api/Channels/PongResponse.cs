/*
 * Pong reply carrying the number of the last received message.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class PongResponse
	{
		/// <summary>
		/// Without arguments, the number stays at zero.
		/// </summary>
		public PongResponse()
		{
		}

		public PongResponse(int lastReceivedMessageNumber)
		{
			this.LastReceivedMessageNumber = lastReceivedMessageNumber;
		}

		public int LastReceivedMessageNumber { get; set; }
	}
}
