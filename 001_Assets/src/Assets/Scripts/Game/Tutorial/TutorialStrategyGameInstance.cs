/*
 * Runs a local strategy world for the tutorial as a Unity MonoBehaviour. Account, profile and
 * network members forward to a wrapped StrategyGameInstance. Init must run first: it stores that
 * instance, builds the GameWorld and a TutorialCommandProcessor, and executes
 * TutorialInitializeCommand. Each successful command comes back through OnCommandExecuted, which
 * updates the world, queues its events and advances game time. Unity calls Update each frame to
 * add elapsed wall-clock time and update the entity world, and GetService hands the world's
 * helpers to commands that resolve them.
 */
using System;
using System.Linq;
using Assets.Plugins;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Account;
using Assets.Scripts.Game.Commands;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Net;
using Evrino.MadDogs;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;

using Assets.Scripts.Game.Tutorial.Commands.Strategy;


namespace Assets.Scripts.Game.Tutorial
{
    public sealed class TutorialStrategyGameInstance : MonoBehaviour, IServiceProvider, IStrategyGameInstance
    {
        private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(TutorialStrategyGameInstance));

        /// <summary>
        /// The single queue that Init and OnCommandExecuted fill, exposed through the EventQueue
        /// property and GetService.
        /// </summary>
        private readonly EventQueue eventQueue = new EventQueue();

        private DateTime lastUpdateTime;

        /// <summary>
        /// Maps a requested type to this instance's data or one of the world's strategy helpers,
        /// and returns null for any other type. Most results read GameWorld or Sgi, so Init must
        /// have run first.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(GameData))
            {
                return this.GameData;
            }
            if (serviceType == typeof(GameWorld))
            {
                return this.GameWorld;
            }
            if (serviceType == typeof(EventQueue))
            {
                return this.EventQueue;
            }
            if (serviceType == typeof(GameTime))
            {
                return this.GameWorld.Time;
            }
            if (serviceType == typeof(ItemsHelper))
            {
                return this.GameWorld.Strategy.Items;
            }
            if (serviceType == typeof(PlayerHelper))
            {
                return this.GameWorld.Strategy.Player;
            }
            if (serviceType == typeof(MissionsHelper))
            {
                return this.GameWorld.Strategy.Missions;
            }
            if (serviceType == typeof(RaidMissionsHelper))
            {
                return this.GameWorld.Strategy.RaidMissions;
            }
            if (serviceType == typeof(DailyQuestsHelper))
            {
                return this.GameWorld.Strategy.DailyQuests;
            }
            if (serviceType == typeof(EventsTracker))
            {
                return this.GameWorld.Strategy.Player.EventsTracker;
            }
            if (serviceType == typeof(ShopHelper))
            {
                return this.GameWorld.Strategy.Shop;
            }
            if (serviceType == typeof(ProcessesHelper))
            {
                return this.GameWorld.Strategy.Processes;
            }
            if (serviceType == typeof(CommandProcessor))
            {
                return this.CommandProcessor;
            }
            if (serviceType == typeof(GameSettings))
            {
                return Sgi.GameSettings;
            }
            if (serviceType == typeof(ILogManager))
            {
                return UnityLogManager.Default;
            }
            return null;
        }

        public GameData GameData
        {
            get { return Sgi.GameData; }
        }

        public MatchmakerClient Matchmaker {
            get { return Sgi.Matchmaker; }
        }

        public PlayerApi PlayerApi {
            get { return Sgi.PlayerApi; }
        }

        public PlayerRoomClient Player {
            get { return Sgi.Player; }
        }
        public ServerApi ServerApi {
            get { return Sgi.ServerApi; }
        }
        public ProfileInfo ProfileInfo {
            get { return Sgi.ProfileInfo; }
        }
        public AccountInfo AccountInfo {
            get { return Sgi.AccountInfo; }
        }
        public ClanRoomClient Clan {
            get { return Sgi.Clan; }
        }

        public string AccountId {
            get { return Sgi.AccountId; }
        }

        public EventQueue EventQueue
        {
            get { return eventQueue; }
        }

        public GameWorld GameWorld { get; private set; }

        public CommandProcessor CommandProcessor { get; private set; }

        public StrategyGameInstance Sgi {get; set; }

        public Assets.Plugins.Async.Promise Sync() {
            return Sgi.Sync();
        }

        public Assets.Plugins.Async.Promise RefreshProfileInfo() {
            return Sgi.RefreshProfileInfo();
        }

        public void LookForStartedMissions(){
            Sgi.LookForStartedMissions();
        }

        /// <summary>
        /// Throws ArgumentNullException on null before any state changes.
        /// </summary>
        public void Init(StrategyGameInstance strategyGameInstance)
        {
            if (strategyGameInstance == null)
            {
                throw new ArgumentNullException("strategyGameInstance");
            }

            Sgi = strategyGameInstance;

            var gameWorldInfo = new GameWorldInfo();
            gameWorldInfo.GameDataVersion = this.GameData.Version;
            // The world starts at game time 0 and uses the account id as its id. Its revision is a
            // fresh GUID with the dashes removed, 32 hex characters.
            gameWorldInfo.GameTime = 0;
            gameWorldInfo.GameWorldId = this.AccountId;
            gameWorldInfo.Revision = Guid.NewGuid().ToString().Replace("-", string.Empty);
            gameWorldInfo.WorldType = "Strategy";

            this.GameWorld = new GameWorld(this, gameWorldInfo, new EntityWorld());

            this.EventQueue.Enqueue(new UIGameInitializingEvent(DateTime.UtcNow));

            // The processor takes the world's time and revision, so it must be created after
            // GameWorld.
            this.CommandProcessor = new TutorialCommandProcessor(this, GameWorld.Time, GameWorld.Revision, this.OnCommandExecuted);
            this.CommandProcessor.Execute<TutorialInitializeCommand>(new TutorialInitializeCommand(), TimeSpan.Zero, null);
        }

        private void OnCommandExecuted(object sender, CommandExecutedArgs args)
        {
            // Failed commands stop here: the world is not notified and none of their events are
            // queued.
            if (!args.IsSuccessfull)
            {
                return;
            }

            this.GameWorld.OnCommandExecuted(sender, args);

            // CommandExecutedEvent is queued ahead of the events the command produced.
            this.EventQueue.Enqueue(new CommandExecutedEvent(args));
            this.EventQueue.Enqueue(args.Context.Events);

            if (Log.IsInfoEnabled)
            {
                // {2} is a newline, so each event is logged on its own line with a four-space
                // indent. The color tag is Unity rich text.
                Log.Info(string.Format("command: <color=navy>{0}</color> ({1}) has been executed.{2}{2}Events: {2}{3}{2}", args.Command.GetType().Name, args.Command, Environment.NewLine, string.Join(Environment.NewLine, args.Context.Events.Select(e => "    " + e).ToArray())));
            }

            // Game time only moves forward. A context time earlier than the world time leaves it
            // unchanged.
            if (args.Context.Time.Span > this.GameWorld.Time.Span)
            {
                this.GameWorld.Time.Span = args.Context.Time.Span;
            }
        }


        private void Update()
        {
            try
            {
                // On the first frame lastUpdateTime is the default value, so no time is added
                // until a previous frame has been recorded.
                if (this.lastUpdateTime != default(DateTime) && this.lastUpdateTime < DateTime.UtcNow)
                {
                    // The comparison with UtcNow skips frames where the clock moved backwards.
                    // Otherwise the gap since the last frame is added, for example 16 ms.
                    this.GameWorld.Time.Span += DateTime.UtcNow - this.lastUpdateTime;
                }

                this.GameWorld.World.Update();

                // The timestamp is recorded only after World.Update succeeds. If Update throws,
                // the next frame adds the time since the last successful frame.
                this.lastUpdateTime = DateTime.UtcNow;
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so one failing frame does not stop later
                // Update calls.
                Log.Error("An error occured on Update().", exception);
            }
        }
    }
}
