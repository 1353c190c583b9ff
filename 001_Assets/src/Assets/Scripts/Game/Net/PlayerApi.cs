/*
 * Keeps one authenticated player session with the game server: it opens and reopens a message
 * channel, routes incoming traffic to joined room clients, and wraps the server's web-style
 * actions as typed request promises. The constructor stores the token, then starts a receive
 * coroutine that runs a connect/reconnect loop and reads messages until disposal. Responses
 * complete pending requests in the MessageSender, and room traffic goes to the RoomClient in
 * connectedRooms whose id matches the destination. Join calls, status checks, server "unavailable"
 * events and room disposal all add to or remove from that one dictionary. Dispose tears down
 * rooms, then the channel and sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using UnityEngine;
using Evrino.MadDogs;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Server;
using Evrino.MadDogs.Server.Api.Channels;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Evrino.MadDogs.Server.Api.Rest;
using GameDevWare.Serialization;

namespace Assets.Scripts.Game.Net
{
	/// <summary>
	/// Owns the channel, the sender and every RoomClient it registers, so disposing it disposes
	/// those too; a client that finishes the routing coroutine early also triggers disposal.
	/// </summary>
	public sealed class PlayerApi : IDisposable
	{
		/// <summary>
		/// Room ids are composed from these prefixes: the player room is "Player_" plus AccountId
		/// and a clan room is "Clan_" plus the clan id; all join requests go to the "Rooms"
		/// destination.
		/// </summary>
		public const string PLAYER_ROOM_ID_PREFIX = "Player_";
		public const string BATTLE_ROOM_ID_PREFIX = "Battle_";
		public const string CLAN_ROOM_ID_PREFIX = "Clan_";
		public const string MATCHMAKER_ROOM_ID = "Matchmaker";
		public const string ROOMS_DESTINATION = "Rooms";

		/// <summary>
		/// Used as the channel's connect timeout and also as the basis of the reconnect cooldown in
		/// Connect.
		/// </summary>
		private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(20);
		private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(PlayerApi));

		private readonly ServerApi serverApi;
		private readonly MessageChannel channel;
		private readonly MessageSender sender;
		private readonly Promise<ConnectionTransport> initialConnection;
		/// <summary>
		/// Keyed by room id with OrdinalIgnoreCase, so "Clan_ab" and "clan_AB" map to the same
		/// entry; join methods, status checks, server unavailable events and each client's Disposed
		/// handler remove entries.
		/// </summary>
		private readonly Dictionary<string, RoomClient> connectedRooms;
		private Coroutine<object> receiveCoroutine;

		/// <summary>
		/// Kept as an int so Dispose can flip it with Interlocked.Exchange; any value above zero
		/// means disposed.
		/// </summary>
		private volatile int disposed;
		/// <summary>
		/// Incremented on every channel Reset; RouteMessage captures it so replies to messages
		/// received before a reset are dropped.
		/// </summary>
		private volatile int version;
		/// <summary>
		/// Touched on each routed message; combined with the channel's own time in
		/// LastActivityTime.
		/// </summary>
		private DateTime lastActivityTime;

		public event EventHandler<ConnectionEventArgs> ConnectionLost;
        public event EventHandler<ConnectionEventArgs> ConnectionEstablished;
        public event EventHandler<ConnectionEventArgs> ConnectionClosed;

		public string AuthToken { get; private set; }
		public string AccountId { get; private set; }
		public DateTime AuthTokenExpirationTime { get; private set; }
		public ServerApi Server { get { return this.serverApi; } }
		public MessageSender Sender { get { return this.sender; } }
		public Promise<ConnectionTransport> InitialConnection { get { return this.initialConnection; } }
		public DateTime ServerTime { get { return this.channel.ServerTime; } }
		/// <summary>
		/// Takes whichever of the two activity times is later by comparing ticks and returns it
		/// tagged as UTC.
		/// </summary>
		public DateTime LastActivityTime { get { return new DateTime(Math.Max(channel.LastActivityTime.Ticks, lastActivityTime.Ticks), DateTimeKind.Utc); } }
		public bool IsActive { get { return this.channel.IsActive; } }
		public bool IsDisposed { get { return this.disposed > 0; } }

		public bool IsAuthTokenExpired
		{
			// Allows 60 seconds of grace past the stored expiration: with expiration T, the check
			// is false at T+30s and true at T+61s; it is also true whenever AccountId is null.
			get { return AccountId == null || DateTime.UtcNow - AuthTokenExpirationTime > TimeSpan.FromSeconds(60); }
		}

		public PlayerApi(ServerApi serverApi, AuthenticateResponse authenticateResponse)
		{
			if (serverApi == null) throw new ArgumentNullException("serverApi");
			if (authenticateResponse == null) throw new ArgumentNullException("authenticateResponse");
			if (string.IsNullOrEmpty(authenticateResponse.AccountId)) throw new ArgumentException("Missing or empty 'AccountId' in AuthenticateResponse.");
			if (string.IsNullOrEmpty(authenticateResponse.AuthToken)) throw new ArgumentException("Missing or empty 'AuthToken' in AuthenticateResponse.");

			this.AuthToken = authenticateResponse.AuthToken;
			this.AccountId = authenticateResponse.AccountId;
			// The response carries a relative duration, so it is turned into an absolute UTC
			// instant at the moment of construction.
			this.AuthTokenExpirationTime = DateTime.UtcNow + authenticateResponse.ExpirationTime;

			this.initialConnection = new Promise<ConnectionTransport>();
			this.serverApi = serverApi;
			this.channel = new MessageChannel();
			this.sender = new MessageSender(this.channel);
			this.connectedRooms = new Dictionary<string, RoomClient>(StringComparer.OrdinalIgnoreCase);
			// The coroutine starts here, so connection attempts begin as soon as the instance
			// exists; InitialConnection resolves once the first connection becomes active.
			this.receiveCoroutine = new Coroutine<object>(ConnectAndReceiveMessages(), null, null, null);
			// When the receive loop ends for any reason, the instance disposes itself; a warning
			// is logged only if disposal had not already happened, since that means the loop
			// stopped on its own.
			this.receiveCoroutine.ContinueWith(t =>
			{
				if (!IsDisposed && Log.IsWarnEnabled)
					Log.Warn("Routing coroutine has finished before PlayerApi has been disposed. Probably error occurred.", t.Error.Unwrap());
				Dispose();
			});
			// Any channel reset invalidates in-flight room replies by bumping version.
			this.channel.Reset += delegate { version++; };
		}

		public Promise RefreshAuthToken(string keyId, string privateKey)
		{
			// Token, account id and expiration are reassigned only after GetResult returns inside
			// the continuation, so the current values stay in place until the refresh result is
			// available.
			return this.serverApi.RsaRefreshAuthToken(keyId, privateKey).ContinueWith(p =>
			{
				var authenticateResult = p.GetResult();
				this.AuthToken = authenticateResult.AuthToken;
				this.AccountId = authenticateResult.AccountId;
				this.AuthTokenExpirationTime = DateTime.UtcNow + authenticateResult.ExpirationTime;
			});
		}



		/// <summary>
		/// gameData is checked for null but not sent; the request carries only the room id.
		/// </summary>
		public Promise<PlayerRoomClient> JoinPlayerRoomAsync(GameData gameData, TimeSpan timeout = new TimeSpan())
		{
			if (gameData == null) throw new ArgumentNullException("gameData");

			// create room ID
			var roomId = PLAYER_ROOM_ID_PREFIX + AccountId;

            // leave if already joined room
            var oldRoomClient = connectedRooms.GetValueOrDefault(roomId);
            // The stale client is removed from the map before it is disposed, so its Disposed
            // handler finds nothing left to remove.
            if (connectedRooms.Remove(roomId))
				oldRoomClient.Dispose();

			// compose join request
			var joinRequest = new JoinRoomRequest(roomId);

			// send request and wait
			return sender.SendRequest<JoinRoomResponse>(ROOMS_DESTINATION, joinRequest, timeout).ContinueWith<PlayerRoomClient>(p =>
			{
				// check response
				var result = p.GetResult();
				// Any join result other than Success becomes a ServerException, which faults the
				// returned promise and leaves no entry in connectedRooms.
				if (result.Result != RoomJoinResult.Success)
					throw new ServerException(ServerErrorSeverity.Error, string.Format("Failed to join room '{0}': {1}.", roomId, result.Result));

				// return room client instance
				var roomClient = new PlayerRoomClient(roomId, this);
				// Registration happens only after a successful join; the Disposed handler keeps
				// the map in step when the client is disposed from outside.
				connectedRooms[roomId] = roomClient;
				roomClient.Disposed += (roomObj, _) => connectedRooms.Remove(((RoomClient)roomObj).RoomId);
				return roomClient;
			});
		}

		public Promise<BattleRoomClient> JoinBattleRoomAsync(string matchId, GameData gameData, TimeSpan timeout = new TimeSpan())
		{
			// Unlike the player and clan rooms, the battle room id is the match id itself with no
			// prefix.
			if (matchId == null) throw new ArgumentNullException("matchId");
			if (gameData == null) throw new ArgumentNullException("gameData");

			// create room ID
			var roomId = matchId;

			// leave if already joined room
			var oldRoomClient = connectedRooms.GetValueOrDefault(roomId);
			if (connectedRooms.Remove(roomId))
				oldRoomClient.Dispose();

			// compose join request
			var joinRequest = new JoinRoomRequest(roomId);

			// send request and wait
			return sender.SendRequest<JoinRoomResponse>(ROOMS_DESTINATION, joinRequest, timeout).ContinueWith<BattleRoomClient>(p =>
			{
				// check response
				var result = p.GetResult();
				if (result.Result != RoomJoinResult.Success)
					throw new ServerException(ServerErrorSeverity.Error, string.Format("Failed to join room '{0}': {1}.", roomId, result.Result));

				// return room client instance
				var roomClient = new BattleRoomClient(roomId, this);
				connectedRooms[roomId] = roomClient;
				roomClient.Disposed += (roomObj, _) => connectedRooms.Remove(((RoomClient)roomObj).RoomId);
				return roomClient;
			});
		}

		/// <summary>
		/// The matchmaker uses one fixed room id, so joining again always replaces the previous
		/// matchmaker client.
		/// </summary>
		public Promise<MatchmakerClient> JoinMatchmakerAsync(TimeSpan timeout = new TimeSpan())
		{
			// create room ID
			var roomId = MATCHMAKER_ROOM_ID;

			// leave if already joined room
			var oldRoomClient = connectedRooms.GetValueOrDefault(roomId);
			if (connectedRooms.Remove(roomId))
				oldRoomClient.Dispose();

			// compose join request
			var joinRequest = new JoinRoomRequest(roomId);

			// send request and wait
			return sender.SendRequest<JoinRoomResponse>(ROOMS_DESTINATION, joinRequest, timeout).ContinueWith<MatchmakerClient>(p =>
			{
				// check response
				var result = p.GetResult();
				if (result.Result != RoomJoinResult.Success)
					throw new ServerException(ServerErrorSeverity.Error, string.Format("Failed to join room '{0}': {1}.", roomId, result.Result));

				// return room client instance
				var roomClient = new MatchmakerClient(this);
				connectedRooms[roomId] = roomClient;
				roomClient.Disposed += (roomObj, _) => connectedRooms.Remove(((RoomClient)roomObj).RoomId);
				return roomClient;
			});
		}

		public Promise<ClanRoomClient> JoinClanRoomAsync(string clanId, TimeSpan timeout = new TimeSpan())
		{
			// The clan room id is "Clan_" plus clanId, e.g. clanId "42" gives "Clan_42".
			if (clanId == null) throw new ArgumentNullException("clanId");

			// create room ID
			var roomId = CLAN_ROOM_ID_PREFIX + clanId;

			// leave if already joined room
			var oldRoomClient = connectedRooms.GetValueOrDefault(roomId);
			if (connectedRooms.Remove(roomId))
				oldRoomClient.Dispose();

			// compose join request
			var joinRequest = new JoinRoomRequest(roomId);

			// send request and wait
			return sender.SendRequest<JoinRoomResponse>(ROOMS_DESTINATION, joinRequest, timeout).ContinueWith<ClanRoomClient>(p =>
			{
				// check response
				var result = p.GetResult();
				if (result.Result != RoomJoinResult.Success)
					throw new ServerException(ServerErrorSeverity.Error, string.Format("Failed to join room '{0}': {1}.", roomId, result.Result));

				// return room client instance
				var roomClient = new ClanRoomClient(roomId, this);
				connectedRooms[roomId] = roomClient;
				roomClient.Disposed += (roomObj, _) => connectedRooms.Remove(((RoomClient)roomObj).RoomId);
				return roomClient;
			});
		}

		#region Credentials

		/// <summary>
		/// deviceParams travels as the request body (Content) while the key and key id go as
		/// parameters; a null deviceParams is passed as is.
		/// </summary>
		public Promise<CredentialsResponse> AttachRsaCredentials(string rsaPublicKey, string keyId, Dictionary<string, object> deviceParams = null, TimeSpan timeout = new TimeSpan())
		{
			if (rsaPublicKey == null) throw new ArgumentNullException("rsaPublicKey");
			if (keyId == null) throw new ArgumentNullException("keyId");
			// Like every account-level call, this fails fast with InvalidOperationException when
			// no auth token is held.
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachRsaCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "rsaPublicKey", rsaPublicKey },
					{ "keyId", keyId }
				},
				Content = deviceParams
			};
			// All credential attach and detach actions go to the "auth" destination with the given
			// timeout.
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		public Promise<CredentialsResponse> AttachEmailPasswordCredentials(string email, string password, TimeSpan timeout = new TimeSpan())
		{
			if (email == null) throw new ArgumentNullException("email");
			if (password == null) throw new ArgumentNullException("password");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachEmailPasswordCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "email", email },
					{ "password", password }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		public Promise<CredentialsResponse> AttachTemporaryKeyCredentials(TimeSpan timeout = new TimeSpan())
		{
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachTemporaryKeyCredentials"
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		public Promise<CredentialsResponse> AttachVkCredentials(string oAuthToken, TimeSpan timeout = new TimeSpan())
		{
			if (oAuthToken == null) throw new ArgumentNullException("oAuthToken");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachVkCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "oAuthToken", oAuthToken }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		/// <summary>
		/// Shares the AttachVkCredentials action with the OAuth overload; the server tells them
		/// apart by which parameters are present.
		/// </summary>
		public Promise<CredentialsResponse> AttachVkCredentials(string authKey, string viewerId, TimeSpan timeout = new TimeSpan())
		{
			if (authKey == null) throw new ArgumentNullException("authKey");
			if (viewerId == null) throw new ArgumentNullException("viewerId");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachVkCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "authKey", authKey },
					{ "viewerId", viewerId }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		public Promise<CredentialsResponse> AttachFbCredentials(string oAuthToken, TimeSpan timeout = new TimeSpan())
		{
			if (oAuthToken == null) throw new ArgumentNullException("oAuthToken");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachFbCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "oAuthToken", oAuthToken }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		public Promise<CredentialsResponse> AttachTwCredentials(string oAuthToken, string oAuthTokenSecret, TimeSpan timeout = new TimeSpan())
		{
			if (oAuthToken == null) throw new ArgumentNullException("oAuthToken");
			if (oAuthTokenSecret == null) throw new ArgumentNullException("oAuthTokenSecret");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachTwCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "oAuthToken", oAuthToken },
					{ "oAuthTokenSecret", oAuthTokenSecret }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		public Promise<CredentialsResponse> AttachOkCredentials(string oAuthToken, TimeSpan timeout = new TimeSpan())
		{
			if (oAuthToken == null) throw new ArgumentNullException("oAuthToken");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachOkCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "oAuthToken", oAuthToken }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		/// <summary>
		/// Shares the AttachOkCredentials action with the token overload, sending session key, user
		/// id and signature instead.
		/// </summary>
		public Promise<CredentialsResponse> AttachOkCredentials(string sessionKey, string userId, string authSignature, TimeSpan timeout = new TimeSpan())
		{
			if (sessionKey == null) throw new ArgumentNullException("sessionKey");
			if (userId == null) throw new ArgumentNullException("userId");
			if (authSignature == null) throw new ArgumentNullException("authSignature");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachOkCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "sessionKey", sessionKey },
					{ "userId", userId },
					{ "authSignature", authSignature }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		public Promise<CredentialsResponse> AttachGpCredentials(string oAuthToken, TimeSpan timeout = new TimeSpan())
		{
			if (oAuthToken == null) throw new ArgumentNullException("oAuthToken");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachGpCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "oAuthToken", oAuthToken }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		/// <summary>
		/// Sends an id token under the same AttachGpCredentials action used for the OAuth token
		/// overload.
		/// </summary>
		public Promise<CredentialsResponse> AttachGpIdTokenCredentials(string idToken, TimeSpan timeout = new TimeSpan())
		{
			if (idToken == null) throw new ArgumentNullException("idToken");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachGpCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "idToken", idToken }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		public Promise<CredentialsResponse> AttachAgcCredentials(string appleGameCenterUser, TimeSpan timeout = new TimeSpan())
		{
			if (appleGameCenterUser == null) throw new ArgumentNullException("appleGameCenterUser");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachAgcCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "appleGameCenterUser", appleGameCenterUser }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		public Promise<CredentialsResponse> AttachStCredentials(string userTicket, TimeSpan timeout = new TimeSpan())
		{
			if (userTicket == null) throw new ArgumentNullException("userTicket");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "AttachStCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "userTicket", userTicket }
				}
			};
			return sender.SendRequest<CredentialsResponse>("auth", request, timeout);
		}

		/// <summary>
		/// credentialsType is placed in the parameters as the enum value; keyId must be non-null.
		/// </summary>
		public Promise<SuccessResponse> DetachCredentials(string keyId, CredentialsType credentialsType, TimeSpan timeout = new TimeSpan())
		{
			if (keyId == null) throw new ArgumentNullException("keyId");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "DetachCredentials",
				Parameters = new Dictionary<string, object>
				{
					{ "keyId", keyId },
					{ "credentialsType", credentialsType }
				}
			};
			return sender.SendRequest<SuccessResponse>("auth", request, timeout);
		}

		#endregion


		#region Account

		/// <summary>
		/// A bare GET with no parameters; the server resolves the account from the session's token.
		/// </summary>
		public Promise<AccountResponse> GetAccount(TimeSpan timeout = new TimeSpan())
		{
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "GET",
				Action = "Get"
			};
			return sender.SendRequest<AccountResponse>("account", request, timeout);
		}

		#endregion


		#region Profiles

		public Promise<ProfileResponse> GetMyProfile(TimeSpan timeout = new TimeSpan())
		{
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "GET",
				Action = "Get"
			};
			return sender.SendRequest<ProfileResponse>("profile", request, timeout);
		}

		/// <summary>
		/// profileId is not validated, so a null is placed in the parameters unchanged.
		/// </summary>
		public Promise<ProfileResponse> GetProfile(string profileId, TimeSpan timeout = new TimeSpan())
		{
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "GET",
				Action = "Get",
				Parameters = new Dictionary<string, object>
				{
					{ "profileId", profileId }
				}
			};
			return sender.SendRequest<ProfileResponse>("profile", request, timeout);
		}

		/// <summary>
		/// nameCriteria may be null and is still sent as a key; limit defaults to 20.
		/// </summary>
		public Promise<ProfilesResponse> ListProfiles(string nameCriteria = null, int limit = 20, TimeSpan timeout = new TimeSpan())
		{
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "GET",
				Action = "Get",
				Parameters = new Dictionary<string, object>
				{
					{ "nameCriteria", nameCriteria },
					{ "limit", limit }
				}
			};
			return sender.SendRequest<ProfilesResponse>("profile", request, timeout);
		}

		public Promise<SuccessResponse> ChangeProfileName(string newName, TimeSpan timeout = new TimeSpan())
		{
			// Empty names are rejected locally as well as null ones, before any request is sent.
			if (string.IsNullOrEmpty(newName)) throw new ArgumentException("Argument couldn't be null or empty string.", "newName");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "UpdateName",
				Parameters = new Dictionary<string, object>
				{
					{ "newName", newName }
				}
			};
			return sender.SendRequest<SuccessResponse>("profile", request, timeout);
		}

		public Promise<SuccessResponse> ChangeProfilePicture(string newPicture, TimeSpan timeout = new TimeSpan())
		{
			if (string.IsNullOrEmpty(newPicture)) throw new ArgumentException("Argument couldn't be null or empty string.", "newPicture");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "UpdatePicture",
				Parameters = new Dictionary<string, object>
				{
					{ "newPicture", newPicture }
				}
			};
			return sender.SendRequest<SuccessResponse>("profile", request, timeout);
		}

		public Promise<SuccessResponse> ChangeProfileNotificationPermissions(ProfileNotificationPermissions newNotificationPermissions, TimeSpan timeout = new TimeSpan())
		{
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "UpdateNotificationPermissions",
				Parameters = new Dictionary<string, object>
				{
					{ "newNotificationPermissions", newNotificationPermissions }
				}
			};
			return sender.SendRequest<SuccessResponse>("profile", request, timeout);
		}

		public Promise<SuccessResponse> Follow(string profileIdToFollow, TimeSpan timeout = new TimeSpan())
		{
			if (string.IsNullOrEmpty(profileIdToFollow)) throw new ArgumentException("Argument couldn't be null or empty string.", "profileIdToFollow");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "Follow",
				Parameters = new Dictionary<string, object>
				{
					{ "profileIdToFollow", profileIdToFollow }
				}
			};
			return sender.SendRequest<SuccessResponse>("profile", request, timeout);
		}

		public Promise<SuccessResponse> Unfollow(string profileIdToUnfollow, TimeSpan timeout = new TimeSpan())
		{
			if (string.IsNullOrEmpty(profileIdToUnfollow)) throw new ArgumentException("Argument couldn't be null or empty string.", "profileIdToUnfollow");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "Unfollow",
				Parameters = new Dictionary<string, object>
				{
					{ "profileIdToUnfollow", profileIdToUnfollow }
				}
			};
			return sender.SendRequest<SuccessResponse>("profile", request, timeout);
		}

		#endregion


		#region Clans

		public Promise<PublicClanResponse> GetMyClan(TimeSpan timeout = new TimeSpan())
		{
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "GET",
				Action = "Get"
			};
			return sender.SendRequest<PublicClanResponse>("clan", request, timeout);
		}

		public Promise<PublicClanResponse> GetClan(string clanId, TimeSpan timeout = new TimeSpan())
		{
			if (clanId == null) throw new ArgumentNullException("clanId");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "GET",
				Action = "Get",
				Parameters = new Dictionary<string, object>
				{
					{ "clanId", clanId }
				}
			};
			return sender.SendRequest<PublicClanResponse>("clan", request, timeout);
		}

		/// <summary>
		/// Every criterion key is always present in the parameters; unset filters are sent as null
		/// values.
		/// </summary>
		public Promise<ClansResponse> ListClans(
			string nameCriteria = null,
			string countryCriteria = null,
			ClanMembershipConditions? membershipConditionsCriteria = null,
			int? membershipScoreRequirementCriteria = null,
			int limit = 20,
			TimeSpan timeout = new TimeSpan())
		{
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "GET",
				Action = "Get",
				Parameters = new Dictionary<string, object>
				{
					{ "limit", limit },
					{ "nameCriteria", nameCriteria },
					{ "countryCriteria", countryCriteria },
					{ "membershipConditionsCriteria", membershipConditionsCriteria },
					{ "membershipScoreRequirementCriteria", membershipScoreRequirementCriteria },
				}
			};

			return sender.SendRequest<ClansResponse>("clan", request, timeout);
		}

		public Promise<ClanCreateResponse> CreateClan(string name, string description, string picture, string location, ClanMembershipConditions membershipConditions, int membershipScoreRequirement, TimeSpan timeout = new TimeSpan())
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("Argument couldn't be null or empty string.", "name");
			if (string.IsNullOrEmpty(description)) throw new ArgumentException("Argument couldn't be null or empty string.", "description");
			if (string.IsNullOrEmpty(picture)) throw new ArgumentException("Argument couldn't be null or empty string.", "picture");
			if (string.IsNullOrEmpty(location)) throw new ArgumentException("Argument couldn't be null or empty string.", "location");
			// Zero is accepted as a requirement; only negative values are rejected.
			if (membershipScoreRequirement < 0) throw new ArgumentOutOfRangeException("membershipScoreRequirement");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "PUT",
				Action = "Put",
				Parameters = new Dictionary<string, object>
				{
					{ "name", name },
					{ "description", description },
					{ "picture", picture },
					{ "location", location },
					{ "membershipConditions", membershipConditions },
					{ "membershipScoreRequirement", membershipScoreRequirement }
				}
			};
			return sender.SendRequest<ClanCreateResponse>("clan", request, timeout);
		}

		/// <summary>
		/// Empty clan ids are rejected locally before sending.
		/// </summary>
		public Promise<ClanJoinResponse> JoinClan(string clanIdToJoin, TimeSpan timeout = new TimeSpan())
		{
			if (string.IsNullOrEmpty(clanIdToJoin)) throw new ArgumentException("Argument couldn't be null or empty string.", "clanIdToJoin");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "Join",
				Parameters = new Dictionary<string, object>
				{
					{ "clanIdToJoin", clanIdToJoin }
				}
			};
			return sender.SendRequest<ClanJoinResponse>("clan", request, timeout);
		}

		#endregion




		#region Marketing


		/// <summary>
		/// Marketing, custom state and market calls use mixed-case destination names, unlike the
		/// lower-case auth, account, profile and clan ones.
		/// </summary>
		public Promise<SuccessResponse> ActivatePromoCode(string promoCode, TimeSpan timeout = new TimeSpan())
		{
			if (promoCode == null) throw new ArgumentNullException("promoCode");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "ActivatePromoCode",
				Parameters = new Dictionary<string, object>
				{
					{ "promoCode", promoCode }
				}
			};
			return sender.SendRequest<SuccessResponse>("Marketing", request, timeout);
		}

		#endregion



		#region Custom Account State


		public Promise<AccountCustomStateResponse> GetCustomAccountState(TimeSpan timeout = new TimeSpan())
		{
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "GET",
				Action = "Get"
			};
			return sender.SendRequest<AccountCustomStateResponse>("CustomAccountState", request, timeout);
		}

		/// <summary>
		/// The state dictionary is sent as the request body rather than as parameters.
		/// </summary>
		public Promise<SuccessResponse> SetCustomAccountState(Dictionary<string, object> customState, TimeSpan timeout = new TimeSpan())
		{
			if (customState == null) throw new ArgumentNullException("customState");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "POST",
				Action = "Post",
				Content = customState
			};
			return sender.SendRequest<SuccessResponse>("CustomAccountState", request, timeout);
		}


		#endregion


		#region Market Receipt Verification

		public Promise<MarketReceiptResponse> VerifyAppleReceipt(string receiptData, string transactionId, TimeSpan timeout = new TimeSpan())
		{
			if (receiptData == null) throw new ArgumentNullException("receiptData");
			if (transactionId == null) throw new ArgumentNullException("transactionId");

			// The Apple package joins receipt and transaction id with a dot, e.g. "R" and "T" give
			// "R.T".
			var receiptPacakge = receiptData + "." + transactionId;

			return VerifyPurchaseReceipt(GameMarket.Apple, receiptPacakge, timeout);
        }

		public Promise<MarketReceiptResponse> VerifyFacebookReceipt(string signedRequest, TimeSpan timeout = new TimeSpan())
		{
			if (signedRequest == null) throw new ArgumentNullException("signedRequest");

			return VerifyPurchaseReceipt(GameMarket.Facebook, signedRequest, timeout);
		}

		public Promise<MarketReceiptResponse> VerifyGoogleReceipt(string purchaseData, string purchaseSignature, TimeSpan timeout = new TimeSpan())
		{
			if (purchaseData == null) throw new ArgumentNullException("purchaseData");
			if (purchaseSignature == null) throw new ArgumentNullException("purchaseSignature");

			// The Google package is the signature, a dot, then the purchase data as Base64 of its
			// UTF-8 bytes; e.g. data "ab" and signature "S" give "S.YWI=".
			var receiptPacakge = purchaseSignature + "." + Convert.ToBase64String(Encoding.UTF8.GetBytes(purchaseData));

			return VerifyPurchaseReceipt(GameMarket.Google, receiptPacakge, timeout);
		}

		/// <summary>
		/// Builds a receipt locally, encrypts it with a key file shipped in Streaming Assets, and
		/// submits it under the Test market.
		/// </summary>
		public Promise<MarketReceiptResponse> VerifyTestStoreReceipt(string productId, int quantity, TimeSpan timeout = new TimeSpan())
		{
			if (productId == null) throw new ArgumentNullException("productId");

			// Each call gets a fresh GUID as transaction identifier and a fixed downloads count of
			// 0; type information is suppressed so the JSON holds plain values.
			var receiptData = Json.SerializeToString(new Dictionary<string, object>
			{
				{ "productIdentifier", productId },
				{ "transactionIdentifier", Guid.NewGuid() },
				{ "quantity", quantity },
				{ "downloads", 0 }
			}, SerializationOptions.SuppressTypeInformation);

			// read encryption/initialization vector
			var transactionEncryptionKeyFile = Path.Combine(Application.streamingAssetsPath, "transaction_encryption.key");
			// Without the key file nothing can be encrypted, so the call throws before any request
			// is made.
			if (!File.Exists(transactionEncryptionKeyFile))
				throw new InvalidOperationException("Unable to find 'transaction_encryption.key' in the Streaming Assets.");
			
			// Disposed by the using block after the encrypted payload has been handed to
			// VerifyPurchaseReceipt.
			var transactionEncryption = new RijndaelManaged();
			using (transactionEncryption)
			{
				ushort transactionIvLength;
				ushort transactionKeyLength;

				using (var transactionKeyReader = new BinaryReader(File.OpenRead(transactionEncryptionKeyFile), Encoding.UTF8))
				{
					// The key file layout is a UInt16 length then that many IV bytes, followed by
					// a UInt16 length then that many key bytes, read in that order.
					transactionIvLength = transactionKeyReader.ReadUInt16();
					var transactionIv = transactionKeyReader.ReadBytes(transactionIvLength);
					transactionKeyLength = transactionKeyReader.ReadUInt16();
					var transactionKey = transactionKeyReader.ReadBytes(transactionKeyLength);
					transactionEncryption.IV = transactionIv;
					transactionEncryption.Key = transactionKey;
				}
				// PKCS7 padding lets the JSON be any length; the final block is padded to the
				// cipher block size.
				transactionEncryption.Padding = PaddingMode.PKCS7;
				// The memory stream is left outside the using stack because its bytes are read
				// after the crypto stream closes.
				var receiptStream = new MemoryStream();
				using (var cryptoTransform = transactionEncryption.CreateEncryptor(transactionEncryption.Key, transactionEncryption.IV))
				using (var cryptoStream = new CryptoStream(receiptStream, cryptoTransform, CryptoStreamMode.Write))
				using (var writer = new StreamWriter(cryptoStream, Encoding.UTF8))
				{
					writer.Write(receiptData);
					writer.Flush();
				}
				// Read only after the using blocks end: disposing the writer closes the crypto
				// stream, which writes the final padded block, and MemoryStream.ToArray still
				// works on a closed stream.
				var encryptedReceiptData = receiptStream.ToArray();
				var receiptPayload = Convert.ToBase64String(encryptedReceiptData);

				// The ciphertext is sent as Base64 text in the request body.
				return VerifyPurchaseReceipt(GameMarket.Test, receiptPayload, timeout);
			}
		}

		private Promise<MarketReceiptResponse> VerifyPurchaseReceipt(GameMarket market, string receiptData, TimeSpan timeout = new TimeSpan())
		{
			// Shared by all market verifications: the market enum goes as a parameter and the
			// prepared package as the body of a PUT to "Market".
			if (receiptData == null) throw new ArgumentNullException("receiptData");
			ThrowIfNotAuthenticated();

			var request = new WebApiRequest
			{
				Method = "PUT",
				Action = "Put",
				Parameters = new Dictionary<string, object>
				{
					{ "market", market }
				},
				Content = receiptData
			};
			return this.sender.SendRequest<MarketReceiptResponse>("Market", request, timeout);
		}

		#endregion



		/// <summary>
		/// Only the presence of a token is checked; an expired token still passes.
		/// </summary>
		private void ThrowIfNotAuthenticated()
		{
			if (string.IsNullOrEmpty(this.AuthToken))
				throw new InvalidOperationException(string.Format("{0} is not authenticated. Call any *Authenticate methods or set AuthToken property.", GetType().Name));
		}
        #region Receiving and Connection

        /// <summary>
        /// Runs as a coroutine for the instance's lifetime: the connect loop runs beside it, and
        /// this loop handles each received message in turn.
        /// </summary>
        public IEnumerable ConnectAndReceiveMessages()
		{
			// connect
			var connectPromise = new Coroutine<object>(this.Connect(ConnectionTransport.WebSockets), null, null, null);

			// Each pass waits for one message; the loop ends only once the instance is disposed.
			while (!this.IsDisposed)
			{
				var messagePromise = this.channel.ReceiveMessageAsync();
				// IgnoreFault lets the coroutine resume after a failed receive instead of ending,
				// and the failure is then skipped.
				yield return messagePromise.IgnoreFault();
				if (messagePromise.HasErrors)
					continue;

				MessageEnvelope message = null;
				// A failure while routing one message is logged and the loop keeps going, so a bad
				// message cannot stop all later routing.
				try
				{
					message = messagePromise.GetResult();
					this.RouteMessage(message);
				}
				catch (Exception ex)
				{
					if (Log.IsWarnEnabled)
						Log.Warn(
							string.Format("An error occurred while routing '{0}' message.", message == null ? "<unknown>" : message.Content),
							ex.Unwrap()
						);
				}
			}

			// After disposal this waits for the connect coroutine to finish as well before the
			// receive coroutine completes.
			yield return connectPromise;
		}

		private IEnumerable Connect(ConnectionTransport transport)
		{
			// The transport rotation table holds a single entry; retries counts attempts left
			// before rotation.
			var transports = new ConnectionTransport[1];
			var retries = 2;

			while (!this.IsDisposed)
			{
				var destination = this.serverApi.Settings.GetServerAddressOrDefault();
				// Both addresses are rebuilt on each attempt, so a token replaced by
				// RefreshAuthToken is used on the next reconnect; only the entry for the current
				// transport is read.
				var transportAddresses = new Dictionary<ConnectionTransport, Uri>()
				{
					{ ConnectionTransport.HttpPolling, new Uri(new Uri(this.serverApi.Settings.GetServerAddressOrDefault()), "push?authToken=" + Uri.EscapeDataString(AuthToken)) },
					{ ConnectionTransport.WebSockets, new Uri(new Uri(this.serverApi.Settings.GetServerWebSocketAddressOrDefault()), "?authToken=" + Uri.EscapeDataString(Uri.EscapeDataString(AuthToken))) }
				};
				var address = transportAddresses[transport];
				var connectionStartTime = DateTime.UtcNow;

				// Completes when the connection ends, so its lifetime spans the whole session
				// rather than just the handshake.
				var connectAsync = this.channel.Connect(address, transport, ConnectionTimeout);

				var isConnectedSignaled = false;
				// Polled once per frame by yielding null; the connection counts as established
				// when the channel reports active, not when connectAsync completes.
				while (!connectAsync.IsCompleted)
				{
					// isConnectedSignaled makes these steps run once per connection attempt, even
					// though the channel stays active across many frames.
					if (this.channel.IsActive && !isConnectedSignaled)
					{
						retries = 2;
						isConnectedSignaled = true;
						if (this.ConnectionEstablished != null) this.ConnectionEstablished(this, new ConnectionEventArgs(transport));
						// TrySetResult lets later reconnections pass through without failing on
						// the already resolved initial promise.
						this.initialConnection.TrySetResult(transport);
						// Rooms joined before a reconnect are rechecked with the server, since the
						// new connection may no longer reach them.
						this.UpdateRoomConnectionStatuses();
						if (Log.IsDebugEnabled)
							Log.DebugFormat("Connection to '{0}' via {1} has been established.", destination, transport);
					}
					yield return null;
				}

				// if previously signaled that we connected check abnormal (unintentional) disconnection
				var closedFromServer = connectAsync.HasErrors && connectAsync.Error.Unwrap() is ConnectionClosedException;

				// ConnectionLost fires only for attempts that had reached the active state;
				// attempts that never connected fall straight through to the retry delay.
				if (isConnectedSignaled)
				{
					var disconnectReason = "";
					if (connectAsync.HasErrors) disconnectReason = connectAsync.Error.Unwrap().ToString();
					else if (IsDisposed) disconnectReason = "Connection closed from  client size.";
					else if (closedFromServer) disconnectReason = "Connection closed from server size.";
					else disconnectReason = "Abnormal disconnection.";

					if (this.ConnectionLost != null) this.ConnectionLost(this, new ConnectionEventArgs(transport));
					if (Log.IsDebugEnabled)
						Log.DebugFormat("Connection to '{0}' via {1} has been lost. Reason: {2}", destination, transport, disconnectReason);
				}

				// stop connection loop if it was closed normally
				if (closedFromServer)
				{
					// A close from the server ends the session for good: ConnectionClosed fires,
					// the instance disposes itself and the loop exits without retrying.
					Log.DebugFormat("Connection to '{0}' via {1} has been closed from server.", destination, transport);
					if (this.ConnectionClosed != null) this.ConnectionClosed(this, new ConnectionEventArgs(transport));
					this.Dispose();
					break;
				}

				// wait a bit before retry
				var cooldown = Math.Max(TimeSpan.FromSeconds(5).Ticks, (ConnectionTimeout - (DateTime.UtcNow - connectionStartTime)).Ticks);
				// The wait is the larger of 5 seconds and whatever is left of the 20-second
				// timeout: failing after 3s waits 17s, after 18s waits 5s, after 25s also waits
				// 5s.
				yield return Promise.Delayed(TimeSpan.FromTicks(cooldown));

				// switch transport on two failures
				if (--retries <= 0)
				{
					// After two failed attempts in a row the transport is taken from the next slot
					// of the rotation table, wrapping with the modulo, and retries is reset to 2.
					transport = (ConnectionTransport)transports.GetValue((Array.IndexOf(transports, transport) + 1) % transports.Length);
					retries = 2;
				}
			}

			// Handlers are cleared once the loop ends so subscribers are no longer referenced
			// after shutdown.
			this.ConnectionEstablished = null;
			this.ConnectionLost = null;
		}

		/// <summary>
		/// Sends one status request per registered room and disposes each room the server reports
		/// as not successful.
		/// </summary>
		private void UpdateRoomConnectionStatuses()
		{
			// update room connection statuses from server
			if (this.connectedRooms.Count == 0) return;
			// Rooms and promises are captured in parallel arrays at the same index, so a completed
			// promise finds its room by position even if the map changes meanwhile.
			var rooms = new RoomClient[this.connectedRooms.Count];
			var roomStatusPromises = new Promise[this.connectedRooms.Count];
			var index = 0;
			foreach (var roomId in this.connectedRooms.Keys)
			{
				roomStatusPromises[index] = this.sender.SendRequest<SuccessResponse>(ROOMS_DESTINATION, new RoomStatusRequest(roomId));
				rooms[index] = this.connectedRooms[roomId];
				index++;
			}
			// Continuations run independently; a faulted status request is ignored, so a room is
			// dropped only on an explicit unsuccessful reply.
			foreach (var roomStatusPromise in roomStatusPromises) roomStatusPromise.ContinueWith((promise) =>
			{
				var statusPromise = (Promise<SuccessResponse>)promise;
				// Failed requests return early, so the cast result is read only for completed
				// ones.
				if (promise.HasErrors || statusPromise.GetResult().Success == true) return;

				// The promise's own index locates its room; -1 or an out-of-range index means it
				// cannot be matched and is skipped.
				var roomPromiseIndex = Array.IndexOf(roomStatusPromises, promise);
				if (roomPromiseIndex == -1 || roomPromiseIndex >= rooms.Length) return;
				var roomClient = rooms[roomPromiseIndex];

				RoomClient connectedRoom;
				// The client is disposed only if it is still the same instance registered under
				// its id; Remove runs inside this condition, so an abandoned client is removed
				// from the map but not disposed.
				if (!this.connectedRooms.TryGetValue(roomClient.RoomId, out connectedRoom)
					|| !ReferenceEquals(connectedRoom, roomClient)
					|| !this.connectedRooms.Remove(roomClient.RoomId)
					|| roomClient.IsAbandoned) return;

				// dispose room client
				if (Log.IsWarnEnabled)
					Log.Warn(string.Format("Room with id '{0}' became unavailable due status check. Disposing RoomClient instance.", roomClient.RoomId));
				// Removal already happened above, so the Disposed handler finds no entry for this
				// id.
				roomClient.Dispose();
			});
		}

		/// <summary>
		/// Dispatches one incoming envelope: responses to pending requests, unavailable events to
		/// room cleanup, and everything else to the matching room client.
		/// </summary>
		private void RouteMessage(MessageEnvelope messageEnvelope)
		{
			if (messageEnvelope == null) throw new ArgumentNullException("messageEnvelope");

			// Any routed message counts as activity, whatever its type.
			this.lastActivityTime = DateTime.UtcNow;

			// route message to client or to the message sender
			if (messageEnvelope.Type == MessageType.Response)
			{
				// Responses belong to requests this side sent, so they go to the sender, matched
				// by ResponseToNumber.
				this.sender.CompleteRequest(messageEnvelope.ResponseToNumber, messageEnvelope.Content);
				return;
			}

			RoomClient connectedRoom = null;
			// The server reports that a destination is gone; the matching client is removed and
			// disposed, and the event is not passed to any room.
			if (messageEnvelope.Type == MessageType.Event && messageEnvelope.Content is DestinationUnavalableEvent)
			{
				// try to close closing room
				var closedRoomEvent = (DestinationUnavalableEvent)messageEnvelope.Content;
				connectedRoom = this.connectedRooms.GetValueOrDefault(closedRoomEvent.Destination);

				// remove room from connection list and dispose room
				if (this.connectedRooms.Remove(closedRoomEvent.Destination) && connectedRoom != null)
				{
					if (Log.IsWarnEnabled)
						Log.Warn(string.Format("Room with id '{0}' became unavailable. Disposing RoomClient instance.", connectedRoom.RoomId));
					connectedRoom.Dispose();
				}
				return;
			}
			// A message for a room that is not registered is dropped, except that requests get an
			// error reply so the server is not left waiting.
			if (!this.connectedRooms.TryGetValue(messageEnvelope.Destination, out connectedRoom))
			{
				// Only requests expect an answer; events for unknown rooms are silently discarded.
				if (messageEnvelope.Type == MessageType.Request) // inform server about routing error
				{
					var errorMessage = new MessageEnvelope
					{
						ResponseToNumber = messageEnvelope.Number,
						Content = new ErrorResponse(string.Format("Destination '{0}' is unavailable.", messageEnvelope.Destination))
					};
					this.sender.SendMessage(errorMessage);
				}
				return;
			}

			// Snapshot taken before handing the message to the room, so a channel reset during
			// processing can be detected.
			var version = this.version;
			var responseTask = connectedRoom.AcceptMessageAsync(messageEnvelope.Content);
			responseTask.ContinueWith((_) =>
			{
				// If the channel was reset while the room worked, the reply is dropped because it
				// refers to a request from the old connection.
				if (this.version != version) return;

				MessageEnvelope responseMessage = null;
				if (responseTask.HasErrors)
				{
					// A ServerException message is passed back as is; any other error is replaced
					// by a generic text, so the server only sees messages from ServerException.
					var responseError = responseTask.Error.Unwrap() as ServerException;
					var responseErrorMessage = responseError == null ? "An error occurred while executing request." : responseError.Message;
					responseMessage = messageEnvelope.CreateResponse(new ErrorResponse(responseErrorMessage));
				}
				else responseMessage = messageEnvelope.CreateResponse(responseTask.GetResult());
				this.sender.SendMessage(responseMessage);
			});
		}
		#endregion


		/// <summary>
		/// Safe to call more than once: only the first call does the work.
		/// </summary>
		public void Dispose()
		{
			// Interlocked.Exchange makes the check and the set one step, so two concurrent calls
			// cannot both proceed.
			if (Interlocked.Exchange(ref this.disposed, 1) != 0) return;
			if (Log.IsDebugEnabled)
				Log.Debug(typeof(PlayerApi).Name + " has been disposed.");

			// disconnect all rooms
			if (this.connectedRooms != null)
			{
				// Rooms are copied out first because each room's Disposed handler removes itself
				// from connectedRooms, which would break enumeration of the live dictionary.
				var roomsToClose = new List<RoomClient>();
				foreach (var roomClient in this.connectedRooms.Values)
				{
					// Skips null values and the same instance stored under two keys, so each
					// client is disposed once.
					if (roomClient != null && !roomsToClose.Contains(roomClient))
						roomsToClose.Add(roomClient);
				}
				for (var roomIndex = 0; roomIndex < roomsToClose.Count; ++roomIndex)
					roomsToClose[roomIndex].Dispose();
				roomsToClose.Clear();
			}
			// Dropping the coroutine reference happens before the channel closes; the receive loop
			// itself ends when it next sees IsDisposed.
			this.receiveCoroutine = null;
			// The channel and sender are disposed last, after the rooms that send through them.
			if (!this.channel.IsDisposed) this.channel.Dispose();
			if (!this.sender.IsDisposed) this.sender.Dispose();
		}
	}
}
