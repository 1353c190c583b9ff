/*
 * ServerApi is the client side of the game server's HTTP API, built on one HttpClient whose
 * requests all go to URIs resolved against the configured BaseAddress. Each public call sets an
 * Accept header, sends a GET through DownloadAsStream or a POST through UploadAsStream, and chains
 * promise continuations. The continuations decode the response envelope through ReadApiResponse
 * with the MessagePack or JSON decoder that matches that Accept header. The authenticate and
 * register calls end in FinishAuthentication, which writes the returned token into the client's
 * DefaultHeaders and wraps the result in a PlayerApi bound to this instance. Calls that depend on
 * that header therefore come after an authentication promise resolves.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using Assets.Plugins.Async;
using Assets.Plugins.Http;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Account;
using Evrino.MadDogs;
using Evrino.MadDogs.Server;
using Evrino.MadDogs.Server.Api;
using Evrino.MadDogs.Server.Api.Rest;
using GameDevWare.Serialization;
using AuthenticateResponse = Evrino.MadDogs.Server.Api.Rest.AuthenticateResponse;

namespace Assets.Scripts.Game.Net
{
	public sealed class ServerApi
	{
		/// <summary>
		/// Zero-length, non-writable body shared by every instance for POSTs that carry no payload;
		/// it is never written to or repositioned here.
		/// </summary>
		private static readonly Stream EmptyStream = new MemoryStream(new Byte[0], writable: false);

		public const String AUTHENTICATION_TOKEN_HEADER_NAME               = "X-Auth-Token";
		/// <summary>
		/// Register sends this with PUT so that its POST upload is handled as a PUT.
		/// </summary>
		public const String METHOD_OVERRIDE_HEADER_NAME                    = "X-HTTP-Method-Override";
		public const String ACCEPT_HEADER_NAME                             = "Accept";
		public const String ACCEPT_ENCODING_HEADER_NAME                    = "Accept-Encoding";
		public const String CONTENT_TYPE_HEADER_NAME                       = "Content-Type";
		public const String CONTENT_LENGTH_HEADER_NAME                     = "Content-Length";
		public const String MSG_PACK_MEDIA_TYPE                            = "application/x-msgpack";
		public const String JSON_MEDIA_TYPE                                = "application/json";
		public const String STREAM_MEDIA_TYPE                              = "application/octet-stream";
		public const String TEXT_PLAIN_UTF_8_MEDIA_TYPE                    = "text/plain; charset=utf-8";
		public const String MULTIPART_MEDIA_TYPE                           = "multipart/mixed";
		public const String FORM_PARAMETERS_MEDIA_TYPE                     = "application/x-www-form-urlencoded";
		public const String TEXT_PLAIN_TYPE                                = "text/plain";
		public const String G_ZIP_ENCODING                                 = "gzip";
		public const String PUT_METHOD                                     = "PUT";
		public const String POST_METHOD                                    = "POST";
		public const String DELETE_METHOD                                  = "DELETE";
		public const String HEAD_METHOD                                    = "HEAD";
		public const String CHARSET_HEADER_NAME                            = "charset";
		public const String UTF8_ENCODING_NAME                             = "UTF-8";

		/// <summary>
		/// Absolute root that every endpoint path is resolved against; it is fixed in the
		/// constructor.
		/// </summary>
		public Uri BaseAddress { get; private set; }
		public GameSettings Settings { get; private set; }
		/// <summary>
		/// Passes straight through to the shared client, so a change affects every later request
		/// from this instance.
		/// </summary>
		public TimeSpan Timeout { get { return this.httpClient.Timeout; } set { this.httpClient.Timeout = value; } }
		/// <summary>
		/// Filled only by GetRatings, from its response's User; it stays null until that call
		/// succeeds.
		/// </summary>
		public ProfileRatingInfo CachedUserInfo { get; private set; }

		/// <summary>
		/// Single client for all calls; its DefaultHeaders carry the auth token once
		/// FinishAuthentication or RsaRefreshAuthToken has run.
		/// </summary>
		private readonly HttpClient httpClient;

		public ServerApi(GameSettings gameSettings)
		{
			if (gameSettings == null) throw new ArgumentNullException("gameSettings");

			this.Settings = gameSettings;
			// new Uri(string) throws if the settings give a malformed or relative address, so a
			// bad address fails at construction, not on the first request.
			this.BaseAddress = new Uri(gameSettings.GetServerAddressOrDefault());
			// No base address is given to the client itself; every request passes an absolute URI
			// built from BaseAddress.
			this.httpClient = new HttpClient((Uri)null);
		}

		public Promise<ServerStatusResponse> GetServerStatus()
		{
			var requestUri = new Uri(this.BaseAddress, "api/server/status");
			// The decoder chained below must agree with this Accept value, here MessagePack.
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.DownloadAsStream(requestUri, responseHeaders).
				ContinueWith(ServerApi.ReadMsgPackResponse<ServerStatusResponse>);
		}

		public Promise<AuthTokenValidationResponse> ValidateAuthToken(String authToken)
		{
			// The token is query-escaped; a null authToken makes Uri.EscapeDataString throw
			// ArgumentNullException before any request is sent.
			var requestUri = new Uri(this.BaseAddress, "api/auth/validate?authToken=" + Uri.EscapeDataString(authToken));
			var requestHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.DownloadAsStream(requestUri, requestHeaders).
				ContinueWith(ServerApi.ReadMsgPackResponse<AuthTokenValidationResponse>);
		}

		/// <summary>
		/// Three stages: decode the encrypted envelope, decrypt the token with the caller's private
		/// key, then FinishAuthentication. A failure in any stage surfaces when the next stage
		/// calls GetResult.
		/// </summary>
		public Promise<PlayerApi> RsaAuthenticate(String keyId, String privateKey)
		{
			if (keyId == null) throw new ArgumentNullException("keyId");
			if (privateKey == null) throw new ArgumentNullException("privateKey");

			// Only keyId goes into the URL; the private key never leaves the client and is used
			// locally in the continuation.
			keyId = Uri.EscapeDataString(keyId);

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/rsaauthenticate?keyId={0}", keyId));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			// An empty-body POST; the key id in the query is the whole request.
			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<EncryptedAuthenticateResponse>).
				ContinueWith<AuthenticateResponse>(p => {
					var rsaEncryptedResponse = p.GetResult();
					// The server returns the token only in encrypted form, so a wrong private key
					// fails here and nothing reaches the default headers.
					var authToken = SecurityCredentials.RsaDecrypt(privateKey, rsaEncryptedResponse.EncryptedAuthToken);

					return new AuthenticateResponse { AccountId = rsaEncryptedResponse.AccountId, AuthToken = authToken };
				}).
				ContinueWith(this.FinishAuthentication);
		}

		/// <summary>
		/// Same request and decryption as RsaAuthenticate, but it stores the token itself and
		/// returns the raw response without making a new PlayerApi. PlayerApi objects already
		/// holding this instance keep working with the new token.
		/// </summary>
		public Promise<AuthenticateResponse> RsaRefreshAuthToken(String keyId, String privateKey)
		{
			if (keyId == null) throw new ArgumentNullException("keyId");
			if (privateKey == null) throw new ArgumentNullException("privateKey");

			keyId = Uri.EscapeDataString(keyId);

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/rsaauthenticate?keyId={0}", keyId));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<EncryptedAuthenticateResponse>).
				ContinueWith<AuthenticateResponse>(p => {
					var rsaEncryptedResponse = p.GetResult();
					var authToken = SecurityCredentials.RsaDecrypt(privateKey, rsaEncryptedResponse.EncryptedAuthToken);
					// Overwrites any earlier token, so requests from this client after this point
					// send the refreshed value.
					this.httpClient.DefaultHeaders[ServerApi.AUTHENTICATION_TOKEN_HEADER_NAME] = authToken;

					return new AuthenticateResponse { AccountId = rsaEncryptedResponse.AccountId, AuthToken = authToken };
				});
		}

		public Promise<PlayerApi> EmailPasswordAuthenticate(String email, String password)
		{
			if (email == null) throw new ArgumentNullException("email");
			if (password == null) throw new ArgumentNullException("password");

			// Both values are escaped because they travel in the query string; an "&" or "=" in
			// the password would otherwise split the parameters.
			email = Uri.EscapeDataString(email);
			password = Uri.EscapeDataString(password);

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/emailpasswordauthenticate?email={0}&password={1}", email, password));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		public Promise<PlayerApi> TemporaryKeyAuthenticate(String temporaryKey)
		{
			if (temporaryKey == null) throw new ArgumentNullException("temporaryKey");

			temporaryKey = Uri.EscapeDataString(temporaryKey);

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/temporarykeyauthenticate?temporaryKey={0}", temporaryKey));
			// This endpoint is read as JSON, unlike the other logins, so the Accept value and
			// ReadJsonResponse below must change together.
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.JSON_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadJsonResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		/// <summary>
		/// Single-token overload; the other overload posts authKey and viewerId to the same
		/// endpoint.
		/// </summary>
		public Promise<PlayerApi> VkAuthenticate(String oAuthToken)
		{
			if (oAuthToken == null) throw new ArgumentNullException("oAuthToken");

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/vkauthenticate?oAuthToken={0}",
				Uri.EscapeDataString(oAuthToken)));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		/// <summary>
		/// Both values are escaped separately, so either may contain query-significant characters.
		/// </summary>
		public Promise<PlayerApi> VkAuthenticate(String authKey, String viewerId)
		{
			if (authKey == null) throw new ArgumentNullException("authKey");
			if (viewerId == null) throw new ArgumentNullException("viewerId");

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/vkauthenticate?authKey={0}&viewerId={1}",
				Uri.EscapeDataString(authKey), Uri.EscapeDataString(viewerId)));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		public Promise<PlayerApi> FbAuthenticate(String oAuthToken)
		{
			if (oAuthToken == null) throw new ArgumentNullException("oAuthToken");

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/fbauthenticate?oAuthToken={0}",
				Uri.EscapeDataString(oAuthToken)));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		/// <summary>
		/// The token and its secret both go as escaped query parameters of one empty-body POST.
		/// </summary>
		public Promise<PlayerApi> TwAuthenticate(String oAuthToken, String oAuthTokenSecret)
		{
			if (oAuthToken == null) throw new ArgumentNullException("oAuthToken");
			if (oAuthTokenSecret == null) throw new ArgumentNullException("oAuthTokenSecret");

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/twauthenticate?oAuthToken={0}&oAuthTokenSecret={1}",
				Uri.EscapeDataString(oAuthToken), Uri.EscapeDataString(oAuthTokenSecret)));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		public Promise<PlayerApi> OkAuthenticate(String oAuthToken)
		{
			if (oAuthToken == null) throw new ArgumentNullException("oAuthToken");

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/okauthenticate?oAuthToken={0}",
				Uri.EscapeDataString(oAuthToken)));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		/// <summary>
		/// All three values are required; a null in any of them throws before a request is built.
		/// </summary>
		public Promise<PlayerApi> OkAuthenticate(String sessionKey, String userId, String authSignature)
		{
			if (sessionKey == null) throw new ArgumentNullException("sessionKey");
			if (userId == null) throw new ArgumentNullException("userId");
			if (authSignature == null) throw new ArgumentNullException("authSignature");

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/okauthenticate?sessionKey={0}&userId={1}&authSignature={2}",
				Uri.EscapeDataString(sessionKey), Uri.EscapeDataString(userId), Uri.EscapeDataString(authSignature)));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		public Promise<PlayerApi> GpAuthenticate(String oAuthToken)
		{
			if (oAuthToken == null) throw new ArgumentNullException("oAuthToken");

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/gpauthenticate?oAuthToken={0}",
				Uri.EscapeDataString(oAuthToken)));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		/// <summary>
		/// Same endpoint as GpAuthenticate, told apart on the server side only by the idToken
		/// parameter name.
		/// </summary>
		public Promise<PlayerApi> GpIdTokenAuthenticate(String idToken)
		{
			if (idToken == null) throw new ArgumentNullException("idToken");

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/gpauthenticate?idToken={0}",
				Uri.EscapeDataString(idToken)));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		public Promise<PlayerApi> AgcAuthenticate(String appleGameCenterUser)
		{
			if (appleGameCenterUser == null) throw new ArgumentNullException("appleGameCenterUser");

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/agcauthenticate?appleGameCenterUser={0}",
				Uri.EscapeDataString(appleGameCenterUser)));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		public Promise<PlayerApi> StAuthenticate(String userTicket)
		{
			if (userTicket == null) throw new ArgumentNullException("userTicket");

			var requestUri = new Uri(this.BaseAddress, String.Format("api/auth/stauthenticate?userTicket={0}",
				Uri.EscapeDataString(userTicket)));
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.UploadAsStream(requestUri, EmptyStream, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		/// <summary>
		/// Creates an account for the given public key and key id, then logs in with the returned
		/// token through FinishAuthentication. deviceParams is optional extra data sent in the
		/// body.
		/// </summary>
		public Promise<PlayerApi> Register(String rsaPublicKey, String keyId, Dictionary<String, Object> deviceParams = null)
		{
			if (rsaPublicKey == null) throw new ArgumentNullException("rsaPublicKey");
			if (keyId == null) throw new ArgumentNullException("keyId");

			rsaPublicKey = Uri.EscapeDataString(rsaPublicKey);
			keyId = Uri.EscapeDataString(keyId);

			var requestUri = new Uri(this.BaseAddress, "api/account?rsaPublicKey=" + rsaPublicKey + "&keyId=" + keyId);
			// Typed as Stream so that it can be replaced by a MemoryStream when device parameters
			// are given.
			var requestBody = (Stream)EmptyStream;
			var requestHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE },
				{ ServerApi.METHOD_OVERRIDE_HEADER_NAME, ServerApi.PUT_METHOD }
			};

			// A Content-Type is added only when there is a body; with null deviceParams the shared
			// empty stream is sent without one.
			if (deviceParams != null)
			{
				requestHeaders.Add(ServerApi.CONTENT_TYPE_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE);
				requestBody = new MemoryStream();
				MsgPack.Serialize(deviceParams, requestBody);
				// Serialization leaves the position at the end; without rewinding, the upload
				// would read nothing and send an empty body.
				requestBody.Position = 0;
			}

			return this.httpClient.UploadAsStream(requestUri, requestBody, requestHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<AuthenticateResponse>).
				ContinueWith(this.FinishAuthentication);
		}

		/// <summary>
		/// Returns the raw, decompressed stream with no envelope decoding or error mapping; the
		/// caller reads and disposes it.
		/// </summary>
		public Promise<Stream> DownloadGameData()
		{
			var requestUri = new Uri(this.BaseAddress, "api/gameparameters/gamedata");
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.JSON_MEDIA_TYPE },
				{ ServerApi.ACCEPT_ENCODING_HEADER_NAME, ServerApi.G_ZIP_ENCODING }
			};

			// The DecompressResponse option undoes the gzip that Accept-Encoding allows, so the
			// caller gets plain JSON bytes.
			return this.httpClient.DownloadAsStream(requestUri, responseHeaders, HttpRequestOptions.DecompressResponse);
		}

		public Promise<RatingsResponse> GetRatings()
		{
			var requestUri = new Uri(this.BaseAddress, "api/rating");
			var responseHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE }
			};

			return this.httpClient.DownloadAsStream(requestUri, responseHeaders)
				.ContinueWith(ServerApi.ReadMsgPackResponse<RatingsResponse>)
				.ContinueWith(p => { this.CachedUserInfo = p.GetResult().User; return p.GetResult(); });
		}

		/// <summary>
		/// Builds a multipart body by hand: an optional description part, then one part per
		/// attachment, whose header lines come from the NameValueCollection and whose content comes
		/// from the raw bytes. The reply is mapped to a link to the issue.
		/// </summary>
		public Promise<Uri> SendIssueReport(String reporter, String type, String description, IEnumerable<KeyValuePair<NameValueCollection, Byte[]>> attachments)
		{
			// Empty or null reporter and type fall back to the machine name and "bug"; null
			// attachments become an empty array, so the loop below runs zero times.
			if (String.IsNullOrEmpty(reporter)) reporter = Environment.MachineName;
			if (String.IsNullOrEmpty(type)) type = "bug";
			if (attachments == null) attachments = new KeyValuePair<NameValueCollection, Byte[]>[0];

			var requestUri = new Uri(this.BaseAddress, "api/issuereport?reporter=" + Uri.EscapeDataString(reporter) + "&type=" + Uri.EscapeDataString(type));
			// A GUID without hyphens is 32 hex characters, long enough that it is unlikely to
			// occur inside the description or attachment bytes.
			var multiPartBoundary = Guid.NewGuid().ToString().Replace("-", String.Empty);
			var postBodyStream = new MemoryStream();
			// The writer uses ASCII with CRLF line ends, the separators multipart requires; any
			// non-ASCII character written through it would become "?".
			var writer = new StreamWriter(postBodyStream, System.Text.Encoding.ASCII) { NewLine = "\r\n" };

			if (!String.IsNullOrEmpty(description))
			{
				writer.Write("--");
				writer.WriteLine(multiPartBoundary);
				writer.WriteLine("Content-Disposition: form-data; name=\"description\"");
				writer.WriteLine();
				// The description is percent-escaped, so non-ASCII text survives the ASCII writer;
				// the reader of this part must unescape it.
				writer.Write(Uri.EscapeDataString(description));
				writer.WriteLine();
			}

			foreach (var attachment in attachments)
			{
				writer.Write("--");
				writer.WriteLine(multiPartBoundary);

				foreach (var headerKey in attachment.Key.AllKeys)
				{
					// Entries with empty keys or values are skipped, so an attachment with no
					// usable headers gets only the boundary and a blank line.
					if (String.IsNullOrEmpty(headerKey)) continue;

					foreach (var headerValue in attachment.Key.GetValues(headerKey) ?? new String[0])
					{
						if (String.IsNullOrEmpty(headerValue)) continue;

						writer.Write(headerKey);
						writer.Write(": ");
						writer.WriteLine(headerValue);
					}
				}

				// The blank line ends this part's headers; the bytes written next are the part
				// content.
				writer.WriteLine();
				// The writer buffers, and the bytes go straight to the underlying stream; flushing
				// first keeps the header text ahead of the content.
				writer.Flush();

				postBodyStream.Write(attachment.Value, 0, attachment.Value.Length);
				// Ends the content line; the next boundary or the closing one follows it.
				writer.WriteLine();
			}

			writer.WriteLine();
			// The closing boundary is the same token with "--" on both sides, marking the end of
			// the multipart body.
			writer.Write("--");
			writer.Write(multiPartBoundary);
			writer.WriteLine("--");
			writer.WriteLine();
			// Flush so that the buffered closing boundary is in the stream before its length is
			// read for Content-Length.
			writer.Flush();

			// Rewind so that the upload reads the body from its first byte.
			postBodyStream.Position = 0;

			var postBodyHeaders = new NameValueCollection()
			{
				{ ServerApi.ACCEPT_HEADER_NAME, ServerApi.MSG_PACK_MEDIA_TYPE },
				{ ServerApi.CONTENT_TYPE_HEADER_NAME, "multipart/mixed; boundary=\"" + multiPartBoundary + "\";charset=utf-8" },
				{ ServerApi.CONTENT_LENGTH_HEADER_NAME, postBodyStream.Length.ToString() },
				{ ServerApi.ACCEPT_ENCODING_HEADER_NAME, ServerApi.G_ZIP_ENCODING }
			};

			return this.httpClient.UploadAsStream(requestUri, postBodyStream, postBodyHeaders, HttpRequestOptions.DecompressResponse)
				.ContinueWith(ServerApi.ReadMsgPackResponse<ReportIssueResponse>)
				.ContinueWith(p => new Uri(this.BaseAddress, "#/issue/" + Uri.EscapeDataString(p.GetResult().IssueId)));
		}

		#region Private Methods

		/// <summary>
		/// Shared last step of each login and of Register: it stores the token, then builds the
		/// PlayerApi from the same response. GetResult rethrows an earlier failure, so on error
		/// neither the header nor the result is produced.
		/// </summary>
		private PlayerApi FinishAuthentication(Promise<AuthenticateResponse> authPromise)
		{
			UnityLogManager.Default.GetLogger(typeof(ServerApi)).Debug("FinishAuthentication");
			// Replaces any token from an earlier login, so one ServerApi carries one identity at a
			// time.
			this.httpClient.DefaultHeaders[ServerApi.AUTHENTICATION_TOKEN_HEADER_NAME] = authPromise.GetResult().AuthToken;
			return new PlayerApi(this, authPromise.GetResult());
		}

		/// <summary>
		/// Decodes the envelope with the JSON serializer; used where the request asked for JSON.
		/// </summary>
		private static ResponseT ReadJsonResponse<ResponseT>(Promise<Stream> streamPromise)
			where ResponseT : Evrino.MadDogs.Server.Api.IResponse
		{
			return ServerApi.ReadApiResponse<ResponseT>(streamPromise, Json.Deserialize);
		}
		/// <summary>
		/// Decodes the envelope with the MessagePack serializer; used where the request asked for
		/// MessagePack.
		/// </summary>
		private static ResponseT ReadMsgPackResponse<ResponseT>(Promise<Stream> streamPromise)
			where ResponseT : Evrino.MadDogs.Server.Api.IResponse
		{
			return ServerApi.ReadApiResponse<ResponseT>(streamPromise, MsgPack.Deserialize);
		}
		/// <summary>
		/// Reads an ApiResponse envelope with the given decoder and returns its Result. A non-empty
		/// Message means the server reported an error, even on a successful transport. Socket, web
		/// and serialization failures are all turned into ServerException, so callers handle one
		/// exception type.
		/// </summary>
		private static ResponseT ReadApiResponse<ResponseT>(Promise<Stream> streamPromise, Func<Type, Stream, SerializationOptions, Object> readFn)
			where ResponseT : Evrino.MadDogs.Server.Api.IResponse
		{
			if (streamPromise == null) throw new ArgumentNullException("streamPromise");

			try
			{
				// GetResult is where a failed download or upload surfaces, so transport exceptions
				// are raised inside this try and mapped below.
				var resultStream = streamPromise.GetResult();
				var apiResponse = (ApiResponse<ResponseT>)readFn.Invoke(typeof(ApiResponse<ResponseT>), resultStream, SerializationOptions.SuppressTypeInformation);

				// Any message in the envelope is treated as a user-facing error, and the Result is
				// discarded.
				if (!String.IsNullOrEmpty(apiResponse.Message))
					throw new ServerException(ServerErrorSeverity.UserFriendly, apiResponse.Message);

				return apiResponse.Result;
			}
			catch (SocketException socketException)
			{
				throw new ServerException("There is a network problem", socketException);
			}
			catch (WebException webException)
			{
				// Connection failures get the generic network message instead of the server text,
				// since no response exists to read.
				if (webException.Status == WebExceptionStatus.ConnectFailure || webException.Status == WebExceptionStatus.ConnectionClosed)
					throw new ServerException("There is a network problem", webException);

				// Only an error response with a positive declared length is decoded; an unknown
				// length (-1) or an empty body falls through to the plain web message.
				if (webException.Response != null && webException.Response.ContentLength > 0)
				{
					try
					{
						// Both the response and its stream are disposed whether decoding succeeds
						// or throws.
						using (var response = webException.Response)
						using (var responseStream = webException.Response.GetResponseStream())
						{
							ApiResponse<SuccessResponse> apiResponse;

							// The error body is read as an envelope with no useful result type, so
							// only its Message is used; a null envelope or an empty Message falls
							// through to the generic error.
							if ((apiResponse = (ApiResponse<SuccessResponse>)readFn.Invoke(typeof(ApiResponse<SuccessResponse>), responseStream, SerializationOptions.SuppressTypeInformation)) != null &&
								!String.IsNullOrEmpty(apiResponse.Message)
							)
								throw new ServerException(ServerErrorSeverity.UserFriendly, apiResponse.Message, webException);
						}
					}
					catch (ServerException)
					{
						// Rethrown as is, so that the catch-all below does not wrap the message
						// that was just decoded.
						throw;
					}
					catch (Exception)
					{
						// Any other decoding failure keeps the original web exception as the inner
						// exception, so the request details are not lost.
						throw new ServerException("Failed to deserialize error message from response. Detailed information about request in inner exception.", webException);
					}
				}

				// Reached when the error body is absent, empty or has no message; the transport's
				// own text is used.
				throw new ServerException(webException.Message, webException);
			}
			catch (SerializationException exception)
			{
				// The message names the expected result type, which shows which endpoint's reply
				// could not be decoded.
				throw new ServerException(String.Format("Failed to deserialize response as '{0}'", typeof(ResponseT)), exception);
			}
		}

		#endregion
	}
}
