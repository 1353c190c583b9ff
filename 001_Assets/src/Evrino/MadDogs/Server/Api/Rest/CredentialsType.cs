/*
 * Credential types; RsaWithPrivateKey is an alias of Api, and both are 0.
 */
namespace Evrino.MadDogs.Server.Api.Rest
{
	public enum CredentialsType
	{
		Api = 0,
		RsaWithPrivateKey = Api
	}
}
