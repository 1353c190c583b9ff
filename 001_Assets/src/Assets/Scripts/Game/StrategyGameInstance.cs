/*
 * Runs the strategy-side client session as a Unity component. Start launches LoadAsync as a
 * coroutine, which proceeds in order: check the server mode and build match, log in or register
 * with RSA credentials tied to the account id in PlayerPrefs, merge the server account into local
 * AccountInfo, await the game data download started at the beginning, join the player room, load
 * the world, join the matchmaker, read the profile and join the clan room. Update advances and
 * ticks the world only after Loading completes without errors. Failed steps call NeedToReconnect,
 * which fails every in-flight step promise and restarts LoadAsync; battle rooms are run by a
 * TacticalGameInstance added to the same GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Account;
using Assets.Scripts.Game.Commands;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.UI.Helpers;
using Utils;
using Evrino.MadDogs.Server.Api;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom;
using Evrino.MadDogs.Server.Api.Rest;
using GameDevWare.Serialization;
using UnityEngine;
using Evrino.MadDogs;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom.RoomCommands.MissionRoomCommands;
using Coroutine = Assets.Plugins.Async.Coroutine;

namespace Assets.Scripts.Game
{
	/// <summary>
	/// Serves game objects to helpers through GetService and receives events from its own queue
	/// under the "GAME_INSTANCE" key, which Start subscribes.
	/// </summary>
	public sealed class StrategyGameInstance : MonoBehaviour, IServiceProvider, IEventSubscriber, IStrategyGameInstance
	{
		/// <summary>
		/// LoadAsync reads this key to pick the account to log in, rewrites it after a successful
		/// login and deletes it when the server reports the account as not found.
		/// </summary>
		public const string ACCOUNT_ID_PREFS_KEY = "AccountId";
		private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(StrategyGameInstance));

		/// <summary>
		/// UTC wall-clock time of the last world tick. LoadAsync sets it when loading ends, so the
		/// first Update adds only the time elapsed since then.
		/// </summary>
		private DateTime lastUpdateTime;
		private AccountInfo accountInfo;
		private ServerApi serverApi;
		private PlayerApi playerApi;
		/// <summary>
		/// Created with the component, so events can be queued before loading. The player and clan
		/// room queues are later subscribed into it.
		/// </summary>
		private readonly EventQueue eventQueue = new EventQueue();
		/// <summary>
		/// Battle join in flight. StartMission refuses to start another while this has not
		/// completed.
		/// </summary>
		private Promise joinBattlePromise;

		/// <summary>
		/// Each loading step's promise is kept so that NeedToReconnect can fail whichever one is
		/// still pending.
		/// </summary>
		private Promise<ServerStatusResponse> getServerStatusAsync;
		private Promise<AccountResponse> getAccountAsync;
		private Promise<PlayerRoomClient> joinPlayerRoomAsync;
		private Promise<MatchmakerClient> joinMatchmakerAsync;
		private Promise<ProfileResponse> loadProfileAsync;

		/// <summary>
		/// Accepts every event but acts only on MissionCancelledEvent, which removes the tactical
		/// instance.
		/// </summary>
		EventStatus IEventSubscriber.Offer(IEvent eventObject)
		{
			if (eventObject is MissionCancelledEvent)
			{
				this.CompleteMission();
			}

			return EventStatus.Accepted;
		}

		/// <summary>
		/// Returns null for unknown types. Every entry except GameData, EventQueue, GameSettings
		/// and ILogManager goes through Player, so those can be resolved only after LoadAsync has
		/// joined the player room.
		/// </summary>
		object IServiceProvider.GetService(Type serviceType)
		{
			if (serviceType == typeof(GameData)) return this.GameData;
			if (serviceType == typeof(GameWorld)) return this.GameWorld;
			if (serviceType == typeof(EventQueue)) return this.EventQueue;
			if (serviceType == typeof(GameTime)) return this.GameWorld.Time;
			if (serviceType == typeof(ItemsHelper)) return this.GameWorld.Strategy.Items;
			if (serviceType == typeof(PlayerHelper)) return this.GameWorld.Strategy.Player;
			if (serviceType == typeof(MissionsHelper)) return this.GameWorld.Strategy.Missions;
			if (serviceType == typeof(RaidMissionsHelper)) return this.GameWorld.Strategy.RaidMissions;
			if (serviceType == typeof(DailyQuestsHelper)) return this.GameWorld.Strategy.DailyQuests;
			if (serviceType == typeof(EventsTracker)) return this.GameWorld.Strategy.Player.EventsTracker;
			if (serviceType == typeof(ShopHelper)) return this.GameWorld.Strategy.Shop;
			if (serviceType == typeof(ProcessesHelper)) return this.GameWorld.Strategy.Processes;
			if (serviceType == typeof(CommandProcessor)) return this.CommandProcessor;
			if (serviceType == typeof(GameSettings)) return this.GameSettings;
			if (serviceType == typeof(ILogManager))  return UnityLogManager.Default;
			return null;
		}

		public AccountInfo AccountInfo { get { return this.accountInfo; } }
		/// <summary>
		/// Null until a PlayerApi has been obtained, unlike the PlayerApi getter, which throws.
		/// </summary>
		public string AccountId { get { return this.playerApi == null ? null : this.playerApi.AccountId; } }
		public GameSettings GameSettings { get; set; }
		public PlayerRoomClient Player { get; private set; }
		public ClanRoomClient Clan { get; private set; }
		public MatchmakerClient Matchmaker { get; private set; }
		public ProfileInfo ProfileInfo { get; private set; }
		/// <summary>
		/// Reads through Player, so it throws a NullReferenceException before the player room is
		/// joined.
		/// </summary>
		public GameWorld GameWorld { get { return this.Player.GameWorld; } }
		public GameData GameData { get; private set; }
		public EventQueue EventQueue { get { return this.eventQueue; } }

		/// <summary>
		/// An explicitly assigned ServerApi takes precedence; otherwise the authenticated
		/// PlayerApi's server is used. It throws only when neither is available.
		/// </summary>
		public ServerApi ServerApi
		{
			get
			{
				if (this.serverApi == null && this.playerApi == null)
					throw new InvalidOperationException("Server api is not configured.");

				return this.serverApi ?? this.playerApi.Server;
			}

			set { this.serverApi = value; }
		}

		/// <summary>
		/// Can be assigned only once and never to null. LoadAsync writes the field directly, so the
		/// setter's guard does not apply to it.
		/// </summary>
		public PlayerApi PlayerApi
		{
			get
			{
				if (this.playerApi == null)
					throw new InvalidOperationException("User is not authenticated on server.");
				return this.playerApi;
			}
			set
			{
				if (this.playerApi != null)
					throw new InvalidOperationException("User is already authenticated and can't be changed.");
				if (value == null)
					throw new ArgumentNullException("value");

				this.playerApi = value;
			}
		}

		/// <summary>
		/// Like GameWorld, this depends on Player being set.
		/// </summary>
		public CommandProcessor CommandProcessor { get { return this.Player.CommandProcessor; } }

		public Promise Loading { get; private set; }
		public ServerMode ServerMode { get; private set; }

		/// <summary>
		/// GameSettings and ServerApi must be assigned before loading runs, because LoadAsync
		/// throws when either is missing.
		/// </summary>
		void Start()
		{
			MemoryLogs.SubscribeOnUnityLogs();

			this.EventQueue.Subscribe("GAME_INSTANCE", this);
			this.Loading = new Coroutine(this.LoadAsync());
		}

		void Update()
		{
			try
			{
				// Ticking waits for a loading run that finished with no errors; a faulted or
				// restarted load leaves the world untouched.
				if (this.Loading != null && this.Loading.IsCompleted && !this.Loading.HasErrors && this.Player != null)
				{
					// Game time grows by the wall-clock time since the last tick. For example, a
					// last tick at 10.000 s and now at 10.016 s adds 16 ms. If the clock moved
					// backwards, nothing is added.
					if (this.lastUpdateTime < DateTime.UtcNow)
					{
						var gameTime = this.GameWorld.Time;
						gameTime.Span += DateTime.UtcNow - this.lastUpdateTime;
					}

					this.GameWorld.World.Update();
					this.lastUpdateTime = DateTime.UtcNow;
				}
			}
			catch (Exception err)
			{
				// Exceptions are logged and swallowed so that one failing frame does not leave an
				// unhandled error.
				Log.Error("An error occured on Update().", err);
			}
		}

		void OnDestroy()
		{
			if (Log.IsInfoEnabled)
			{
				Log.Info(this.GetType().Name + " has been destroyed. instanceId: " + this.GetInstanceID());
			}

			if (this.eventQueue != null)
				this.eventQueue.UnsubscribeAll();

			// The field is cleared after disposal, so the PlayerApi getter throws from then on.
			if (this.playerApi != null && !this.playerApi.IsDisposed)
				this.playerApi.Dispose();
			this.playerApi = null;
		}

		/// <summary>
		/// Only the account's CustomState is sent to the server; see SaveAsync.
		/// </summary>
		public Promise Sync()
		{
			return new Coroutine<object>(this.SaveAsync());
		}

		public void InitUI()
		{
			// The UI init event is sent only in ProductionOpen mode, or in StagingOpen mode on a
			// test build. Any other mode logs a warning and returns without registering with
			// UiTimeHelper.
			if (ServerMode != ServerMode.ProductionOpen)
			{
				if (!BuildParameters.IsTestBuild || ServerMode != ServerMode.StagingOpen)
				{
					Log.Warn(string.Format("StrategyGameInstance ServerMode is {0}, prevent game init event", ServerMode));
					return;
				}
			}
			this.EventQueue.Enqueue(new UIGameInitializedEvent(DateTime.UtcNow));
			UiTimeHelper.SetStrategyGameInstance(this);
		}

		public object Box<T>(T value)
		{
			return value;
		}

		/// <summary>
		/// When called from inside LoadAsync, Loading is the running coroutine, which is still
		/// incomplete, so it is failed and replaced. The caller then breaks out. The playerApi
		/// field is kept, so the retry skips the login loop.
		/// </summary>
		public void NeedToReconnect()
		{
			Log.Debug("NeedToReconnect");
			if (this.Loading != null)
			{
				// A promise is failed only if it exists, is not disposed and has not completed;
				// finished steps keep their results.
				if (this.getServerStatusAsync != null && !this.getServerStatusAsync.IsDisposed && !this.getServerStatusAsync.IsCompleted)
					this.getServerStatusAsync.SetFailed();

				if (this.getAccountAsync != null && !this.getAccountAsync.IsDisposed && !this.getAccountAsync.IsCompleted)
					this.getAccountAsync.SetFailed();

				if (this.joinPlayerRoomAsync != null && !this.joinPlayerRoomAsync.IsDisposed && !this.joinPlayerRoomAsync.IsCompleted)
					this.joinPlayerRoomAsync.SetFailed();

				if (this.joinMatchmakerAsync != null && !this.joinMatchmakerAsync.IsDisposed && !this.joinMatchmakerAsync.IsCompleted)
					this.joinMatchmakerAsync.SetFailed();

				if (this.loadProfileAsync != null && !this.loadProfileAsync.IsDisposed && !this.loadProfileAsync.IsCompleted)
					this.loadProfileAsync.SetFailed();

				if (!this.Loading.IsDisposed && !this.Loading.IsCompleted)
					this.Loading.SetFailed();
			}

			this.Loading = new Coroutine(this.LoadAsync());
		}

		/// <summary>
		/// Each stage enqueues a UI progress event and logs its own stopwatch timing. Returning
		/// early leaves Loading completed, and throwing faults it; in both cases Update stays idle
		/// until a new run succeeds.
		/// </summary>
		private IEnumerable LoadAsync()
		{
			var sw = Stopwatch.StartNew();
			var startTime = DateTime.UtcNow;

			Log.Debug("LoadAsync");
			this.EventQueue.Enqueue(new UIGameInitializingEvent(DateTime.UtcNow));

			if (this.GameSettings == null)
				throw new ArgumentNullException("GameSettings");

			if (this.serverApi == null)
				throw new ArgumentNullException("serverApi");;

			// The game data download starts here and runs alongside the status, login and account
			// steps; it is awaited only before joining the player room.
			var coLoadGameData = new Coroutine(this.LoadGameData());
			this.getServerStatusAsync = this.serverApi.GetServerStatus();
			{
				yield return getServerStatusAsync;
				if (getServerStatusAsync.HasErrors)
				{
					this.NeedToReconnect();
					yield break;
				}
				ServerStatusResponse statusResponse = getServerStatusAsync.GetResult();

				this.ServerMode = statusResponse.Mode;

				var low = false;

				// Closed or filled modes announce maintenance and stop. StagingOpen also announces
				// maintenance but continues, with low set so that only cheat-enabled players are
				// admitted later. Other modes pass through.
				switch (this.ServerMode)
				{
					case ServerMode.ProductionClosed:
					case ServerMode.StagingClosed:
					case ServerMode.ProductionFilled:
						{
							this.EventQueue.Enqueue(new UiServerOnMaintenanceEvent((int)this.ServerMode));
							Log.Error(string.Format("Server is on {0} cant enter", this.ServerMode));
							yield break;
						}

					case ServerMode.StagingOpen:
						{
							this.EventQueue.Enqueue(new UiServerOnMaintenanceEvent((int)this.ServerMode));
							low = true;
							break;
						}
				}

				// Both the code hash and the code origin must equal the build's values; either
				// mismatch stops loading.
				if (statusResponse.CodeHash != BuildParameters.CodeHash || statusResponse.CodeOrigin != BuildParameters.CodeOrigin)
				{
					this.EventQueue.Enqueue(new UiVersionCheckFailedEvent());
					Log.Error(string.Format("Server version {0}({1}) is not matching client version {2}({3}). Please update client.", statusResponse.CodeHash, statusResponse.CodeOrigin, BuildParameters.CodeHash, BuildParameters.CodeOrigin));
					yield break;
				}

				Log.Debug("Current server info:\r\n" + Json.SerializeToString(statusResponse, SerializationOptions.SuppressTypeInformation));

				sw.Reset();
				sw.Start();

				this.EventQueue.Enqueue(new UILoginStartedEvent(DateTime.UtcNow));

				Log.Debug("playerApi = " + (this.playerApi != null ? this.playerApi.ToString() : "null"));

				// The loop repeats until a PlayerApi is obtained. A not-found account drops the
				// saved id before the next pass, any other failure retries with the same id, and
				// success stores the new id.
				while (this.playerApi == null)
				{
					var accountIdPrefs = PlayerPrefs.GetString(ACCOUNT_ID_PREFS_KEY);

					Log.Debug("accountId = " + accountIdPrefs);

					Coroutine<PlayerApi> coLoginAsync = new Coroutine<PlayerApi>(this.LoginAsync(accountIdPrefs));
					// IgnoreFault keeps a failed login from aborting LoadAsync, so the error can
					// be inspected through HasErrors.
					yield return coLoginAsync.IgnoreFault();

					// An account counts as missing only when the unwrapped error is a
					// ServerException whose message contains "is not found".
					var isAccountNotFound = coLoginAsync.HasErrors
					                        && coLoginAsync.Error.Unwrap() is ServerException
					                        && ((ServerException) coLoginAsync.Error.Unwrap()).Message.Contains("is not found");

					if (isAccountNotFound)
					{
						this.playerApi = null;
						PlayerPrefs.DeleteKey(ACCOUNT_ID_PREFS_KEY);
						PlayerPrefs.Save();
					}
					else if (!coLoginAsync.HasErrors)
					{
						this.playerApi = coLoginAsync.GetResult();
						PlayerPrefs.SetString(ACCOUNT_ID_PREFS_KEY, this.playerApi.AccountId);
						PlayerPrefs.Save();
					}
				}

				// The connection handlers are attached after login, so they only turn transport
				// changes into UI events.
				this.playerApi.ConnectionLost += this.PlayerApiOnConnectionLost;
				this.playerApi.ConnectionEstablished += this.PlayerApiOnConnectionEstablished;
				this.playerApi.ConnectionClosed += this.PlayerApiOnConnectionClosed;

				Log.Info(string.Format("Login is finished in {0:F2} seconds.", sw.Elapsed.TotalSeconds));

				EventQueue.Enqueue(new UILoginFinishedEvent(DateTime.UtcNow, this.AccountId, playerApi.AuthToken));
				EventQueue.Enqueue(new UIAccountLoadingEvent(DateTime.UtcNow));

				sw.Reset();
				sw.Start();

				// Waits for the first connection; its result, the transport, is logged below.
				yield return this.playerApi.InitialConnection;

				Log.Info(string.Format("Connection via '{0}' established for account '{1}' in {2:F2} seconds.", this.playerApi.InitialConnection.GetResult(), this.playerApi.AccountId, sw.Elapsed.TotalSeconds));

				sw.Reset();
				sw.Start();

				this.getAccountAsync = this.PlayerApi.GetAccount();
				yield return getAccountAsync;

				var accountResponse = getAccountAsync.GetResult();


				// The locally saved AccountInfo for this id is reused so that locally held
				// credentials survive. Server fields then overwrite the id, properties, roles,
				// lock state and custom state.
				if (!AccountInfo.TryLoad(this.PlayerApi.AccountId, out this.accountInfo))
				{
					this.accountInfo = new AccountInfo();
					Log.Debug("Account not found = " + this.PlayerApi.AccountId);
				}

				this.accountInfo.Id = accountResponse.Account.Id;
				this.accountInfo.Properties = accountResponse.Account.Properties;
				this.accountInfo.Roles = accountResponse.Account.Roles;
				this.accountInfo.LockState = accountResponse.Account.LockState;
				this.accountInfo.CustomState = (Dictionary<string, object>)accountResponse.Account.CustomState ?? new Dictionary<string, object>();

				if (this.accountInfo.Properties == null)
					this.accountInfo.Properties = new Dictionary<string, object>();
				if (this.accountInfo.Roles == null)
					this.accountInfo.Roles = new List<string>();
				if (this.accountInfo.LockState == null)
					this.accountInfo.LockState = new AccountLockStateInfo();
				if (this.accountInfo.Credentials == null)
					this.accountInfo.Credentials = new HashSet<SecurityCredentials>();
				if (this.accountInfo.CustomState == null)
					this.accountInfo.CustomState = new Dictionary<string, object>();
				// The server address is recorded in CustomState only when no entry exists yet, so
				// an earlier value is kept.
				if (!this.accountInfo.CustomState.ContainsKey("ServerAdress"))
				{
					this.accountInfo.CustomState.Add("ServerAdress", this.GameSettings.ServerAddress);
				}

				// Locked or banned accounts raise a UI event and throw, which faults Loading.
				if (this.accountInfo.LockState.Status == AccountLockStatus.Locked || this.accountInfo.LockState.Status == AccountLockStatus.Banned)
				{
					EventQueue.Enqueue(new UiUserIsBannedEvent());
					throw new InvalidOperationException("Banned: " + (this.accountInfo.LockState.Message ?? "No reason."));
				}

				// Local entries of type RsaWithPrivateKey are kept, every other local entry is
				// dropped, and server entries are added except those of the private-key type. For
				// example, local {private A, X} with server {X', Y} gives A plus wrappers of X'
				// and Y.
				this.accountInfo.Credentials.RemoveWhere(c => c.Type != CredentialsType.RsaWithPrivateKey);
				foreach (var credential in accountResponse.Account.Credentials)
				{
					if (credential.Type == CredentialsType.RsaWithPrivateKey) continue;
					this.accountInfo.Credentials.Add(new SecurityCredentials(credential));
				}

				this.accountInfo.Save();

				EventQueue.Enqueue(new UIAccountLoadedEvent(DateTime.UtcNow));
				Log.Info(string.Format("Account is loaded in {0:F2} seconds.", sw.Elapsed.TotalSeconds));

				sw.Reset();
				sw.Start();

				Log.Info(string.Format("Waiting for GameData from {0}.", this.ServerApi.BaseAddress));
				EventQueue.Enqueue(new UIGameDataLoadingEvent(DateTime.UtcNow));
				// If the download has already finished, this continues immediately.
				yield return coLoadGameData;

				EventQueue.Enqueue(new UIGameworldLoadingEvent(DateTime.UtcNow));
				// Joining the player room needs GameData, which is why it waits for the download.
				this.joinPlayerRoomAsync = this.playerApi.JoinPlayerRoomAsync(this.GameData);
				yield return this.joinPlayerRoomAsync;

				this.Player = this.joinPlayerRoomAsync.HasErrors ? null : this.joinPlayerRoomAsync.GetResult();
				// GetResult is read only when the join succeeded; a failed or empty join goes to
				// the reconnect branch.
				if (this.Player == null || this.joinPlayerRoomAsync.HasErrors)
				{
					this.NeedToReconnect();
					yield break;
				}

				// In StagingOpen mode, only players with cheats enabled get past this point.
				if (!this.Player.IsCheatsEnabled && low)
				{
					this.EventQueue.Enqueue(new UiServerOnMaintenanceEvent((int)this.ServerMode));
					Log.Error(string.Format("Server is on {0} only cheater can enter ", this.ServerMode));
					yield break;
				}

				// Player room events are forwarded into this instance's queue, and disposing the
				// room announces that the game is destroyed.
				this.Player.EventQueue.Subscribe("GAME_INSTANCE", this.EventQueue);
				this.Player.Disposed += (sender, args) => { this.EventQueue.Enqueue(new UiGameIsDestroyedEvent()); };

				// GameWorld is read just below, so the world must be fully loaded before
				// continuing.
				yield return this.Player.LoadWorld(this);

				this.EventQueue.Enqueue(new UIGameworldLoadedEvent(DateTime.UtcNow, this.GameWorld.Revision));
				Log.Info(string.Format("GameWorld loaded in {0:F2} seconds, id: {1}, revision hash {2}, game time {3}.", sw.Elapsed.TotalSeconds, this.GameWorld.Id, this.GameWorld.Revision, this.GameWorld.Time.Span));

				sw.Reset();
				sw.Start();

				Log.Info("Joining matchmaker room.");
				this.joinMatchmakerAsync = this.playerApi.JoinMatchmakerAsync();
				yield return this.joinMatchmakerAsync;
				
				if (this.joinMatchmakerAsync == null || this.joinMatchmakerAsync.HasErrors)
				{
					this.NeedToReconnect();
					yield break;
				}

				this.Matchmaker = this.joinMatchmakerAsync.GetResult();
				this.Matchmaker.Disposed += (sender, args) => this.EventQueue.Enqueue(new UiGameIsDestroyedEvent());

				Log.Info("Loading player's profile.");
				this.loadProfileAsync = this.playerApi.GetMyProfile();
				yield return this.loadProfileAsync;

				this.ProfileInfo = this.loadProfileAsync.GetResult().Profile;
				var clanInfo = this.loadProfileAsync.GetResult().Clan;

				// The clan room is joined only when the profile reports a clan.
				if (clanInfo != null)
				{
					yield return new Coroutine(this.JoinClanRoomAsync(clanInfo));
				}
				// Starting the tick clock here keeps loading time out of game time.
				this.lastUpdateTime = DateTime.UtcNow;

				sw.Stop();
				sw.Reset();

				Log.Info("Load is complete in " + (DateTime.UtcNow - startTime).TotalSeconds.ToString("F2") + " seconds.");

				var accountData = Json.SerializeToString(this.accountInfo, SerializationOptions.SuppressTypeInformation);
				// Base64 RSAPrivateKey values are replaced with "<private>" before the account
				// JSON is logged.
				accountData = Regex.Replace(accountData, @"\""RSAPrivateKey\""\:\""[A-Za-z0-9+\/\=]+\""", @"""RSAPrivateKey"":""<private>""", RegexOptions.Multiline);
				Log.Debug("Current loaded account:\r\n" + accountData);
			}
		}

		/// <summary>
		/// Sets Clan once the join succeeds, requests fresh clan info and joins the chat. Clan room
		/// events are forwarded into this queue. When the room is disposed, the clan info is
		/// cleared and the profile is reloaded.
		/// </summary>
		private IEnumerable JoinClanRoomAsync(ClanInfo clanInfo)
		{
			Log.Info(string.Format("Joining clan '{0}' room.", clanInfo.Id));
			var promise = this.playerApi.JoinClanRoomAsync(clanInfo.Id);
			yield return promise;
			this.Clan = promise.GetResult();
			this.Clan.GetInfo(true);
			this.Clan.Disposed += (room, __) =>
			{
				this.EventQueue.Enqueue(new PrivateClanInfoUpdatedEvent(null));
				this.RefreshProfileInfo();
			};
			this.Clan.JoinChat(false);
			this.Clan.EventQueue.Subscribe("GAME_INSTANCE", this.EventQueue);
		}

		private void PlayerApiOnSlowConnection(bool status)
		{

			this.EventQueue.Enqueue(new UISlowConnectionStatusEvent(status));
		}

		private void PlayerApiOnConnectionClosed(object sender, ConnectionEventArgs connectionEventArgs)
		{
		}

		private void PlayerApiOnConnectionEstablished(object sender, ConnectionEventArgs connectionEventArgs)
		{
			// An HTTP polling connection is reported as slow, and any other transport as not slow.
			PlayerApiOnSlowConnection(connectionEventArgs.Transport == ConnectionTransport.HttpPolling);
			this.EventQueue.Enqueue(new UIConnectionToRoomEstablishedEvent());
		}

		private void PlayerApiOnConnectionLost(object sender, ConnectionEventArgs connectionEventArgs)
		{
			this.EventQueue.Enqueue(new UIConnectionToRoomLostEvent());
		}

		/// <summary>
		/// The downloaded stream is disposed once it is parsed. The saved language is applied when
		/// GameData supports it; otherwise en_US is used.
		/// </summary>
		private IEnumerable LoadGameData()
		{
			Promise<Stream> downloadGameDataAsync = this.ServerApi.DownloadGameData();
			yield return downloadGameDataAsync;

			using (Stream gameDataStream = downloadGameDataAsync.GetResult())
			{
				this.GameData = new GameData(gameDataStream, GameData.Format.Flat);
				var language = LanguageHelper.GetSavedLanguage();
				this.GameData.SetLanguage(this.GameData.SupportedLanguages.Contains(language) ? language : GameData.Languages.en_US);
				this.EventQueue.Enqueue(new UIGameDataLoadedEvent(DateTime.UtcNow, this.GameData.Version));
			}
		}

		/// <summary>
		/// Without a local AccountInfo holding a private-key RSA credential, this registers a new
		/// account with a fresh key pair and saves that pair locally. Otherwise it authenticates
		/// with the stored private key. The last yielded value, the PlayerApi, is what LoadAsync
		/// reads as the result.
		/// </summary>
		private IEnumerable LoginAsync(string accountId)
		{
			Stopwatch sw = Stopwatch.StartNew();
			AccountInfo accountInfo = null;
			PlayerApi playerApi = null;

			if (accountId == null || !AccountInfo.TryLoad(accountId, out accountInfo) || !accountInfo.Credentials.Any(SecurityCredentials.IsRsaWithPrivateKey))
			{
				// The key id is the machine name, an underscore, and a GUID with its dashes
				// removed, so each generated key is distinct.
				var keyId = Environment.MachineName + "_" + Guid.NewGuid().ToString().Replace("-", string.Empty);

				var newRsaCreds = SecurityCredentials.GenerateRSACredentials(keyId);
				var publicKey = (string)newRsaCreds.Properties["RSAPublicKey"];

				Log.Info(string.Format("A new security credentials are generated in  {0:F2} seconds.", sw.Elapsed.TotalSeconds));

				sw.Reset(); sw.Start();

				Log.Info(string.Format("Registering new account at '{0}'.", this.ServerApi.BaseAddress));

				

				Promise<PlayerApi> registerAccountAsync = this.ServerApi.Register(publicKey, keyId, DeviceInformation.GatherDeviceInformation());

				yield return registerAccountAsync;
				playerApi = registerAccountAsync.GetResult();			

				// The new local record holds only the generated credential; LoadAsync later merges
				// in the server's account data.
				accountInfo = new AccountInfo()
				{
					Id = playerApi.AccountId,
					Credentials = new HashSet<SecurityCredentials>(new[] { newRsaCreds }), 
				};

				
				accountInfo.Save();
				
				Log.Info(string.Format("A new account with id '{1}' is registered in {0:F2} seconds.", sw.Elapsed.TotalSeconds, playerApi.AccountId));

				sw.Reset(); sw.Start();
			
				yield return playerApi;
			}
			else
			{
				if (accountInfo == null)
					throw new InvalidOperationException(string.Format("Failed to authenticate account '{0}'. No valid credentials are found or can't create new account.", accountId ?? "<new>"));

				var rsaCredentials = accountInfo.Credentials.FirstOrDefault(SecurityCredentials.IsRsaWithPrivateKey);
				if (rsaCredentials == null)
					throw new InvalidOperationException(string.Format("Missing RSA credentials on account '{0}'.", accountInfo.Id));

				Log.Info(string.Format("Trying to re-authenticate with '{0}' RSA credentials.", rsaCredentials.Identifier));

				var privateKey = (string)rsaCredentials.Properties["RSAPrivateKey"];
				Promise<PlayerApi> authenticateAsync = this.ServerApi.RsaAuthenticate(rsaCredentials.Identifier, privateKey);
				yield return authenticateAsync;

				playerApi = authenticateAsync.GetResult();
				Log.Info(string.Format("Successfully authenticated with '{0}' RSA credentials in {1:F2} seconds.", rsaCredentials.Identifier, sw.Elapsed.TotalSeconds));

				yield return playerApi;
			}
		}

		/// <summary>
		/// Tries each private-key RSA credential in turn, skipping any whose refresh fails. The
		/// first success yields the refreshed token; if none succeed, it throws.
		/// </summary>
		private IEnumerable ReAuthenticate()
		{
			foreach (var rsaCredentials in this.accountInfo.Credentials.Where(SecurityCredentials.IsRsaWithPrivateKey))
			{
				Log.Info(string.Format("Trying to re-authenticate with '{0}' RSA credentials.", rsaCredentials.Identifier));

				var privateKey = (string)rsaCredentials.Properties["RSAPrivateKey"];
				// The token is refreshed on the current PlayerApi, whose setter throws when one is
				// already set; a new PlayerApi would open a second connection.
				Promise refreshAsync = this.playerApi.RefreshAuthToken(rsaCredentials.Identifier, privateKey);
				yield return refreshAsync.IgnoreFault();
				if (refreshAsync.HasErrors) continue;

				yield return this.PlayerApi.AuthToken;
				yield break;
			}

			throw new InvalidOperationException("Failed to re-authenticate because there is no valid RSA credentials with private keys.");
		}

		/// <summary>
		/// Only CustomState is sent. A null CustomState skips the server call, but both log lines
		/// still run.
		/// </summary>
		private IEnumerable SaveAsync()
		{
			Log.Info("Saving account information on server.");

			if (this.accountInfo.CustomState != null)
				yield return this.PlayerApi.SetCustomAccountState(this.accountInfo.CustomState);

			Log.Info("Successfully saved account information on server.");
		}

		public Promise RefreshProfileInfo()
		{
			return new Coroutine<object>(this.RefreshProfileInfoAsync());
		}

		/// <summary>
		/// ProfileInfo must already be loaded. The clan room is replaced only when the profile
		/// reports a clan whose id differs from the previous one; a profile without a clan leaves
		/// Clan as it is.
		/// </summary>
		private IEnumerable RefreshProfileInfoAsync()
		{
			var oldClanId = this.ProfileInfo.ClanId;
			var loadProfileAsync = this.playerApi.GetMyProfile();
			yield return loadProfileAsync;

			this.ProfileInfo = loadProfileAsync.GetResult().Profile;
			var clanInfo = loadProfileAsync.GetResult().Clan;

			if (clanInfo != null && oldClanId != clanInfo.Id)
			{
				if (this.Clan != null)
					this.Clan.Dispose();
				this.Clan = null;
				var joinClanRoom = new Coroutine(this.JoinClanRoomAsync(clanInfo));
				yield return joinClanRoom;
			}
		}

		/// <summary>
		/// Refuses to start while a battle join is pending or while a TacticalGameInstance is
		/// already attached. A successful join attaches a new one to this GameObject, loads the
		/// room into it, and reports when the room is disposed.
		/// </summary>
		void StartMission(MissionRoomResponse response)
		{
			Log.Debug("StartMission " + response.RoomId);

			if (response == null) throw new ArgumentNullException("response");

			if (joinBattlePromise != null && !joinBattlePromise.IsCompleted)
			{
				Log.Warn("Unable to start mission because another start request is pending.");
				return;
			}

			if (null != base.GetComponent<TacticalGameInstance>())
			{
				Log.Warn("Unable to start mission because another tactical game instance is already exists.");
				return;
			}

			joinBattlePromise=playerApi.JoinBattleRoomAsync(response.RoomId, GameData).ContinueWith(
				joinPromise=>
					{
						var roomClient = joinPromise.GetResult();
						var tacticalGameInstance = this.gameObject.AddComponent<TacticalGameInstance>();

						tacticalGameInstance.Load(roomClient);
						this.EventQueue.Enqueue(new UiJoinedToBattleRoomEvent(roomClient, tacticalGameInstance));
						roomClient.Disposed += (room, __) =>
							{
								this.EventQueue.Enqueue(new UiBattleRoomIsDisposedEvent((BattleRoomClient)room));
							};
					});
		}
		/// <summary>
		/// Removing the component clears StartMission's second guard, so another mission can then
		/// start.
		/// </summary>
		private void CompleteMission()
		{
			var tacticalGameInstance = this.GetComponent<TacticalGameInstance>();
			Log.Debug("CompleteMission " + tacticalGameInstance);
			Destroy(tacticalGameInstance);
		}

		/// <summary>
		/// Acts only when a started mission exists. An abandoned player only gets the destroyed
		/// event. Otherwise a mission room is requested; a non-null RoomId starts the mission, and
		/// errors are only logged.
		/// </summary>
		public void LookForStartedMissions()
		{
			var missions = this.GameWorld.Strategy.Missions.List(MissionsFilter.IsStarted).Any();
			if (missions == false)
			{
				return;
			}
		
			
			Log.Debug("LookForStartedMissions find mission");
		
			if (Player.IsAbandoned)
			{
				this.EventQueue.Enqueue(new UiGameIsDestroyedEvent());
				return;
			}
			this.Player.RequestMissionRoom()
					.ContinueWith(
						(Promise<MissionRoomResponse> r) =>
						{
							if (r.HasErrors)
							{
								Log.Warn("Failed to get mission room because of error:" + r.Error);
								return;
							}
							var response = r.GetResult();
							if (response.RoomId != null)
								StartMission(response);
						});
		}

		/// <summary>
		/// Returns the current token when it has not expired; otherwise it re-authenticates with
		/// the stored RSA credentials.
		/// </summary>
		public Promise<string> GetAuthToken()
		{
			if (!this.playerApi.IsAuthTokenExpired)
				return Promise<string>.FromResult(this.PlayerApi.AuthToken);
			return new Coroutine<string>(this.ReAuthenticate());
		}
	}
}
