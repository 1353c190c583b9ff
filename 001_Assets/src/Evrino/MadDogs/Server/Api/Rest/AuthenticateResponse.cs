/*
 * Authentication result with account id and token, whose expiration is a TimeSpan rather than a
 * point in time.
 */
using System;
using Evrino.MadDogs.Server.Api;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class AuthenticateResponse : IResponse
	{
		public string AccountId { get; set; }
		public string AuthToken { get; set; }
		public TimeSpan ExpirationTime { get; set; }
	}
}
