/*
 * Generic server reply that pairs a typed result with a text message.
 */
namespace Evrino.MadDogs.Server.Api
{
	public sealed class ApiResponse<T>
	{
		public T Result { get; set; }
		public string Message { get; set; }
	}
}
