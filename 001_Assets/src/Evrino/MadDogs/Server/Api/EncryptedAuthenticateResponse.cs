/*
 * Authentication result with an account id and an encrypted token.
 */
namespace Evrino.MadDogs.Server.Api
{
	public sealed class EncryptedAuthenticateResponse : IResponse
	{
		public string AccountId { get; set; }
		public string EncryptedAuthToken { get; set; }
	}
}
