/*
 * An empty IResponse returned for auth token validation; it carries no data.
 */
namespace Evrino.MadDogs.Server.Api
{
	public sealed class AuthTokenValidationResponse : IResponse
	{
	}
}
