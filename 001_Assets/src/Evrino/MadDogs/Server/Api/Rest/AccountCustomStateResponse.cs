/*
 * Empty response for an account's custom state; it carries no fields.
 */
namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class AccountCustomStateResponse
	{
	}
}
