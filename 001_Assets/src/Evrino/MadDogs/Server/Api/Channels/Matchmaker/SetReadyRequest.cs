/*
 * Request setting a ready flag; the parameterless constructor leaves it false.
 */
namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public sealed class SetReadyRequest
	{
		public SetReadyRequest()
		{
		}

		public SetReadyRequest(bool isReady)
		{
			this.IsReady = isReady;
		}

		public bool IsReady { get; set; }
	}
}
