/*
 * Boots the full client against an in-process server and checks that the two copies of the player
 * world stay in step. A command run on the client reaches the server's copy, and a cheat run on
 * the server comes back to the client, with both sides ending at the same revision. When updates
 * conflict, the client keeps the server's world. The tests also cover the channel's send window
 * and a server-message notification, which blocks battles and shows a countdown. Boot, Until,
 * Frames and Server are members of the StartTest base, and ServerWorld reads the only account's
 * world from the server's player rooms.
 */
using System;
using System.Linq;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Net;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy.Casino;
using Evrino.MadDogs.Game.Commands.Strategy.Cheats;
using Evrino.MadDogs.Server.Api.Channels;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Start
{
    // The client's world and the server's copy stay in step; the notification feed.
    public class SyncTests : StartTest
    {
        [Fact]
        public void CommandsFlowFromClientToServersCopyAndBack()
        {
            var instance = Boot().RealStrategyGameInstance;
            var serverWorld = this.ServerWorld();
            var spin = new PlayRouletteCommand { BetId = instance.GameData.CasinoSettings.FreeBet.Id, RollType = RouletteRollType.Free };
            // The spin must pass its fast condition check on the client before it is sent, so a
            // later mismatch comes from syncing and not from the bet's conditions.
            Assert.True(spin.GetCondition().CheckFast(instance));

            instance.CommandProcessor.Execute(spin);
            // Waits until the server's copy reaches the client's revision, the point where both
            // worlds have applied the same commands; only then are the free-roll counts compared.
            Until(() => serverWorld.Read(w => w.Revision) == instance.GameWorld.Revision);
            Assert.Equal(FreeRolls(instance.GameWorld), serverWorld.Read(FreeRolls));

            var money = Money(instance.GameWorld);
            // The cheat runs on the server for the only account, and the client sees it only after
            // the change travels back, so the test polls for money + 7 before comparing revisions.
            this.Server.PlayerRooms.Execute(this.Server.Accounts.All.Single(), new AddItemCheatCommand { ItemTemplateId = "Money", Quantity = 7 });
            Until(() => Money(instance.GameWorld) == money + 7);
            // After the server-side change both revisions match again, so the client took the
            // server's revision rather than producing its own.
            Assert.Equal(serverWorld.Read(w => w.Revision), instance.GameWorld.Revision);
        }

        [Fact]
        public void ConflictingUpdateLeavesTheClientWithTheServersWorld()
        {
            var instance = Boot().RealStrategyGameInstance;
            var serverWorld = this.ServerWorld();
            // Baselines are taken before either side changes anything.
            var money = Money(instance.GameWorld);
            var parts = instance.GameWorld.Strategy.Items.GetQuantity("WeaponParts");

            // The server adds money while the client, not yet aware of it, runs its own cheat, so
            // both updates start from the same revision and conflict.
            this.Server.PlayerRooms.Execute(this.Server.Accounts.All.Single(), new AddItemCheatCommand { ItemTemplateId = "Money", Quantity = 5 });
            instance.CommandProcessor.Execute(new AddItemCheatCommand { ItemTemplateId = "WeaponParts", Quantity = 3 });
            Until(() => serverWorld.Read(w => w.Revision) == instance.GameWorld.Revision);

            // The client ends with the server's money and without its own 3 weapon parts: its
            // local command gives way to the server's world.
            Assert.Equal(money + 5, Money(instance.GameWorld));
            Assert.Equal(parts, instance.GameWorld.Strategy.Items.GetQuantity("WeaponParts"));
        }

        // The channel's send window, numbered from 1 as the channel numbers its messages: each unconfirmed message is found
        // by its number, also after the ring has grown and after the server has confirmed the first one.
        [Fact]
        public void TheSendWindowFindsEachUnconfirmedMessageByItsNumber()
        {
            // The window starts with room for 2 and takes three messages, so the ring must grow.
            // Each number is LastMessageNumber + 1, which gives 1, 2 and 3.
            var window = new MessageOutQueue(2);
            for (var i = 0; i < 3; i++)
                window.Enqueue(new MessageEnvelope { Number = window.LastMessageNumber + 1 });
            Assert.Equal(new[] { 1, 2, 3 }, Numbers(window, 1, 2, 3));

            // Confirming message 1 drops it from the head; 2 and 3 must still be found by their
            // own numbers and not by their position in the ring.
            window.PushHead(1);
            Assert.Equal(new[] { 2, 3 }, Numbers(window, 2, 3));
        }

        [Fact]
        public void ServerRestartMessageFromTheFeedBlocksBattlesAndShowsTheCountdown()
        {
            var ui = Boot();
            // A server message with a five-minute countdown, stamped with the current UTC time, is
            // pushed through the account's notification feed.
            this.Server.Accounts.All.Single().Notify(new NotificationMessageInfo
            {
                Type = NotificationMessageType.ServerMessage,
                CreationDate = DateTime.UtcNow,
                Content = new ServerMessageEvent { Message = "Restart in 5 minutes", Countdown = TimeSpan.FromMinutes(5), ServerTime = DateTime.UtcNow }
            });

            // The feed is polled once, and the block flag is then awaited with Until instead of
            // being asserted at once.
            ui.Notifications.Update();
            Until(() => ui.BlockBattleBecauseOfRestartMessage);
            // Two frames let the connection indicator draw its timer before the label is read.
            Frames(2);

            var countdown = ui.UiCanvasManager.UiConnectionIndicator.GetComponentsInChildren<Text>(true).First(t => t.name == "restartTimerLabel");
            // Some time has passed since the five-minute stamp, so the label is expected to start
            // with 4 rather than 5.
            Assert.StartsWith("4", countdown.text);
        }

        private GameServer.PlayerWorld ServerWorld()
        {
            return this.Server.PlayerRooms.GetWorld(this.Server.Accounts.All.Single());
        }

        /// <summary>
        /// Looks up each number in the window. A missing or null message gives 0, so a failed
        /// lookup shows up as a 0 in the compared array.
        /// </summary>
        private static int[] Numbers(MessageOutQueue window, params int[] numbers)
        {
            MessageEnvelope message;
            return numbers.Select(n => window.TryGet(n, out message) && message != null ? message.Number : 0).ToArray();
        }

        private static int Money(GameWorld world)
        {
            return world.Strategy.Items.GetQuantity("Money");
        }

        private static int FreeRolls(GameWorld world)
        {
            return world.Strategy.Player.GetPlayer().RouletteFreeRolls;
        }
    }
}
