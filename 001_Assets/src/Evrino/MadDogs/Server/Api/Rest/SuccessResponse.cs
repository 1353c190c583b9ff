/*
 * Response holding a single success flag.
 */
namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class SuccessResponse
	{
		public bool Success { get; set; }
	}
}
