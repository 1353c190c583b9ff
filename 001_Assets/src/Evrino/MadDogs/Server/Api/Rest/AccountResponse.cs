/*
 * Response wrapping one AccountData.
 */
namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class AccountResponse
	{
		public AccountData Account { get; set; }
	}
}
