/*
 * Plays strategy rules offline on a single player's world. The game data shipped in streaming
 * assets is loaded once. For each test the server's new-player code builds a world, which is
 * turned into state and back into the client's GameWorld, and the client's CommandProcessor drives
 * it. Helpers give items through the cheat helper, read counts and ids, move game time, and
 * collect the events of successful commands. Refused checks a command's conditions and also proves
 * that the processor rejects it without moving the revision.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Account;
using Assets.Scripts.Game.Commands;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.UI.Canvases;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Strategy.Cases;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;
using Xunit;

namespace Game.Tests.Strategy
{
    // Each test plays the client's StrategyGameInstance as it joins with PlayerRoomClient, without the server (PlayerApi
    // connects as soon as it is made): the server's new-player world handed over as state, the client's
    // CommandProcessor over it, and this object as the service provider the screens pass to command conditions.
    public abstract class StrategyTest : IStrategyGameInstance
    {
        /// <summary>
        /// Loaded lazily on first use, so every test in the run shares one GameData instance.
        /// </summary>
        private static readonly Lazy<GameData> ShippedData = new Lazy<GameData>(() =>
        {
            using (var stream = File.OpenRead(Path.Combine(Application.streamingAssetsPath, "gamedata.json")))
                return new GameData(stream, GameData.Format.Flat);
        });

        /// <summary>
        /// Holds events only from successful commands, in execution order; Last reads the newest
        /// one of a type.
        /// </summary>
        protected readonly List<IEvent> Events = new List<IEvent>();

        protected StrategyTest()
        {
            this.GameData = ShippedData.Value;
            // The world id matches the account id "player" that AccountId returns.
            var info = new GameWorldInfo { GameWorldId = "player", WorldType = "Strategy", Revision = new string('0', 32), GameDataVersion = this.GameData.Version };
            // A fixed random seed and a fixed start time make every test begin from the same
            // world, which lets tests assert exact amounts such as 500 Money.
            var serverWorld = EntityWorldUtils.CreateNewPlayerWorld(this, info, new GameRandom(1), new DateTime(2024, 1, 1), new List<IEvent>());
            // The world built by the server goes through its state form, as it does when handed to
            // a joining client, so the tests run against the client's copy.
            this.GameWorld = serverWorld.ToState().ToGameWorld(this);
            // The processor starts at the world's revision and calls OnCommandExecuted after every
            // command.
            this.CommandProcessor = new CommandProcessor(this, this.GameWorld.Time, this.GameWorld.Revision, this.OnCommandExecuted);
        }

        public GameData GameData { get; private set; }
        public GameWorld GameWorld { get; private set; }
        public CommandProcessor CommandProcessor { get; private set; }
        protected ItemsHelper Items { get { return this.GameWorld.Strategy.Items; } }
        protected PlayerHelper Player { get { return this.GameWorld.Strategy.Player; } }

        protected void Run(Command command)
        {
            this.CommandProcessor.Execute(command);
        }

        protected void Give(string itemTemplateId, int quantity)
        {
            // Gives items with the UI's cheat helper, passing this object as the game instance.
            UiCheats.AddItemCheatCommand(this, itemTemplateId, quantity);
        }

        protected int Count(string itemTemplateId)
        {
            return this.Items.GetQuantity(itemTemplateId);
        }

        protected int Id(string itemTemplateId)
        {
            // Returns the id of the first listed item of that template; with several copies, the
            // rest are never picked.
            return this.Items.GetItem(this.Items.List(itemTemplateId).First()).Id;
        }

        protected bool Busy(int itemId)
        {
            // Busy means the item carries an occupation component, as SendSquadOnRaid checks for
            // fighters out on a raid.
            return this.Items.Get(itemId).HasComponent<OccupationComponent>();
        }

        protected void Wait(TimeSpan time)
        {
            // Only the game clock moves; no command runs, so timers and periods are checked at the
            // next command.
            this.GameWorld.Time.Span += time;
        }

        protected T Last<T>() where T : class, IEvent
        {
            // Returns null when no event of that type has been recorded.
            return this.Events.OfType<T>().LastOrDefault();
        }

        protected static EquipItemCommand Equip(int playcardItemId, int itemId, ItemSlot slot)
        {
            return new EquipItemCommand { PlaycardItemId = playcardItemId, ItemId = itemId, Slot = slot };
        }

        protected void OpenCase(string caseTemplateId)
        {
            this.Give(caseTemplateId, 1);
            // Id picks the first copy of the template, so this opens the case just given only when
            // no other copy is held. The wait is exactly the template's opening time.
            this.Run(new StartCaseOpenCommand { CaseItemId = this.Id(caseTemplateId) });
            this.Wait(this.GameData.GetCaseTemplate(caseTemplateId).TimeToOpen);
            this.Run(new FinishCaseOpenCommand { CaseOpenProcessId = this.Last<CaseOpeningProcessStartedEvent>().ProcessId });
        }

        protected OrderedSet<int> RaidSquad()
        {
            this.Give("Bane", 1);
            this.Give("Bola", 1);
            // Barger and Alf are starting fighters, and Bane and Bola are given so the squad has
            // four, in that order.
            return new OrderedSet<int>(new[] { "Barger", "Alf", "Bane", "Bola" }.Select(this.Id));
        }

        // The first unmet condition, by the name the screens switch on; the processor must refuse the command too and
        // leave the world and its journal at the same revision.
        protected string Refused(Command command)
        {
            // Checking with true collects the failed conditions, and the first of them is the one
            // reported. The test fails here if every condition passed.
            var failed = command.GetCondition().Check(this, true).FirstOrDefault();
            Assert.NotNull(failed.CheckMethod);
            var revision = this.GameWorld.Revision;
            // Running a refused command must throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => this.CommandProcessor.Execute(command));
            Assert.Equal(revision, this.GameWorld.Revision);
            // Neither the world nor the journal's top revision may have moved.
            Assert.Equal(revision, this.CommandProcessor.Journal.TopRevision);
            return failed.CheckMethod.Name;
        }

        private void OnCommandExecuted(object sender, CommandExecutedArgs args)
        {
            // Failed commands are neither applied to the world nor recorded as events.
            if (!args.IsSuccessfull) return;
            this.GameWorld.OnCommandExecuted(sender, args);
            this.Events.AddRange(args.Context.Events);
        }

        /// <summary>
        /// Answers only the types that command conditions ask for: the data, the world, its time
        /// and the strategy helpers. Any other type gets null.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(GameData)) return this.GameData;
            if (serviceType == typeof(GameWorld)) return this.GameWorld;
            if (serviceType == typeof(GameTime)) return this.GameWorld.Time;
            if (serviceType == typeof(ItemsHelper)) return this.GameWorld.Strategy.Items;
            if (serviceType == typeof(PlayerHelper)) return this.GameWorld.Strategy.Player;
            if (serviceType == typeof(RaidMissionsHelper)) return this.GameWorld.Strategy.RaidMissions;
            if (serviceType == typeof(DailyQuestsHelper)) return this.GameWorld.Strategy.DailyQuests;
            if (serviceType == typeof(ShopHelper)) return this.GameWorld.Strategy.Shop;
            if (serviceType == typeof(ProcessesHelper)) return this.GameWorld.Strategy.Processes;
            return null;
        }

        /// <summary>
        /// Members that need the network, accounts or the event queue throw NotSupportedException,
        /// so a command that reaches them fails loudly. Only AccountId returns a value, and it
        /// matches the world id.
        /// </summary>
        EventQueue IStrategyGameInstance.EventQueue { get { throw new NotSupportedException(); } }
        string IStrategyGameInstance.AccountId { get { return "player"; } }
        AccountInfo IStrategyGameInstance.AccountInfo { get { throw new NotSupportedException(); } }
        ProfileInfo IStrategyGameInstance.ProfileInfo { get { throw new NotSupportedException(); } }
        ServerApi IStrategyGameInstance.ServerApi { get { throw new NotSupportedException(); } }
        PlayerApi IStrategyGameInstance.PlayerApi { get { throw new NotSupportedException(); } }
        PlayerRoomClient IStrategyGameInstance.Player { get { throw new NotSupportedException(); } }
        ClanRoomClient IStrategyGameInstance.Clan { get { throw new NotSupportedException(); } }
        MatchmakerClient IStrategyGameInstance.Matchmaker { get { throw new NotSupportedException(); } }
        Promise IStrategyGameInstance.Sync() { throw new NotSupportedException(); }
        Promise IStrategyGameInstance.RefreshProfileInfo() { throw new NotSupportedException(); }
        void IStrategyGameInstance.LookForStartedMissions() { throw new NotSupportedException(); }
    }
}
