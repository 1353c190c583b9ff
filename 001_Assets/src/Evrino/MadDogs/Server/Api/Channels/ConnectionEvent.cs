/*
 * Describes a connection by id, together with the numbers of the last received and last sent
 * messages.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class ConnectionEvent
	{
		/// <summary>
		/// The parameterless constructor leaves the id null and both message numbers at zero.
		/// </summary>
		public ConnectionEvent()
		{
		}

		public ConnectionEvent(string connectionId, int lastReceivedMessageNumber, int lastSentMessageNumber)
		{
			this.ConnectionId = connectionId;
			this.LastReceivedMessageNumber = lastReceivedMessageNumber;
			this.LastSentMessageNumber = lastSentMessageNumber;
		}

		public string ConnectionId { get; set; }
		public int LastReceivedMessageNumber { get; set; }
		public int LastSentMessageNumber { get; set; }
	}
}
