// Stand-in for the game's server: the Player_<accountId> rooms. World state on request, the client's world updates
// applied to the server's copy and echoed as GameWorldUpdateEvent (a refused one is answered with the server's world
// state, which the client reloads), the notification feed (notifications are added to it and pushed) and the mission
// room look-up.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Net;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Strategy.Missions;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom;
using Evrino.MadDogs.Server.Api.Rest;

namespace GameServer
{
    public sealed class PlayerRooms
    {
        private readonly Server server;

        public PlayerRooms(Server server)
        {
            this.server = server;
        }

        public PlayerWorld GetWorld(Account account)
        {
            lock (account.Sync)
                return account.World ?? (account.World = new PlayerWorld(this.server.GameData, account.Id));
        }

        public PlayerStats GetStats(Account account)
        {
            return this.GetWorld(account).GetStats();
        }

        public object Handle(Session session, object content)
        {
            var account = session.Account;
            var stateRequest = content as GameWorldStateRequest;
            if (stateRequest != null)
            {
                this.SendState(account);
                return null;
            }

            var update = content as GameWorldUpdateRequest;
            if (update != null)
            {
                this.Apply(account, new[] { update });
                return null;
            }

            var batch = content as BatchGameWorldUpdatesRequest;
            if (batch != null)
            {
                this.Apply(account, batch.Updates ?? new GameWorldUpdateRequest[0]);
                return null;
            }

            var feed = content as NotificationFeedRequest;
            if (feed != null)
                return new NotificationFeedResponse { Messages = account.ListNotifications(feed.FromTime, feed.ToTime, feed.LimitCount) };

            if (content is MissionRoomRequest)
                return new MissionRoomResponse { RoomId = this.server.Battles.FindRoomOf(account) };

            throw new InvalidOperationException(string.Format("Unknown message '{0}' for the player room.", content));
        }

        public void Execute(Account account, Command command)
        {
            IList<IEvent> events;
            var update = this.GetWorld(account).Execute(command, out events);
            this.Send(account, update);
            this.Notify(account, events);
        }

        private void Apply(Account account, IEnumerable<GameWorldUpdateRequest> updates)
        {
            var world = this.GetWorld(account);
            foreach (var update in updates)
            {
                IList<IEvent> events;
                GameWorldUpdateEvent applied;
                try
                {
                    applied = world.Apply(update, out events);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Update {0} of account '{1}' is refused: {2}", update, account.Id, error.Message);
                    this.SendState(account);
                    return;
                }
                this.Send(account, applied);
                this.Notify(account, events);

                var start = update.Command as StartMissionCommand;
                if (start != null) this.StartBattle(account, start);
            }
        }

        private void StartBattle(Account account, StartMissionCommand start)
        {
            try
            {
                this.server.Battles.CreatePve(account, start);
            }
            catch (Exception error)
            {
                Console.WriteLine("Battle '{0}' of account '{1}' could not be created: {2}", start.UniqueId, account.Id, error);
            }
        }

        private void SendState(Account account)
        {
            this.Send(account, this.GetWorld(account).GetState(this.server.CheatsEnabled));
        }

        private void Send(Account account, object content)
        {
            this.server.Hub.SendToRoom(account.Id, PlayerApi.PLAYER_ROOM_ID_PREFIX + account.Id, content);
        }

        private void Notify(Account account, IEnumerable<IEvent> events)
        {
            foreach (var completed in events.OfType<MissionCompletedEvent>())
                this.Notify(account, new NotificationMessageInfo { Type = NotificationMessageType.MissionCompleted, Content = completed, CreationDate = DateTime.UtcNow });
        }

        // Adds the notification to the account's feed and pushes it to the player when connected.
        public void Notify(Account account, NotificationMessageInfo notification)
        {
            account.Notify(notification);
            this.Send(account, new PlayerNotificationAddedEvent { message = notification });
        }
    }
}
