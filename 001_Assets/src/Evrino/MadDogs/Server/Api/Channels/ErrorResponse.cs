/*
 * Error response carrying a message text; the parameterless constructor leaves it null.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class ErrorResponse
	{
		public ErrorResponse()
		{
		}

		public ErrorResponse(string message)
		{
			this.Message = message;
		}

		public string Message { get; set; }
	}
}
