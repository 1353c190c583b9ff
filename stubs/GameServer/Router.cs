// Stand-in for the game's server: sends each client request or event to its handler by destination, answers requests
// (ErrorResponse on failure) and keeps room membership (Rooms: JoinRoom, LeaveRoom, RoomStatus).
using System;
using Assets.Scripts.Game.Net;
using Evrino.MadDogs.Server.Api.Channels;
using Evrino.MadDogs.Server.Api.Rest;

namespace GameServer
{
    public sealed class Router
    {
        private readonly Server server;

        public Router(Server server)
        {
            this.server = server;
        }

        public void Dispatch(Session session, MessageEnvelope message)
        {
            object result;
            try
            {
                result = this.Route(session, message);
            }
            catch (Exception error)
            {
                Console.WriteLine("{0} to '{1}' failed: {2}", message.Content == null ? "<null>" : message.Content.GetType().Name, message.Destination, error.Message);
                result = new ErrorResponse(error.Message);
            }
            if (message.Type == MessageType.Request)
                session.Send(message.CreateResponse(result ?? new ErrorResponse("No result is provided.")));

            var join = message.Content as JoinRoomRequest;
            if (join != null && result is JoinRoomResponse) this.server.Battles.OnJoined(session, join.RoomId);
        }

        public void OnSessionClosed(Session session)
        {
            this.server.Matchmaker.Remove(session.Account);
        }

        private object Route(Session session, MessageEnvelope message)
        {
            var destination = message.Destination ?? string.Empty;
            var content = message.Content;
            var webRequest = content as WebApiRequest;
            if (webRequest != null) return this.server.WebApi.Handle(session.Account, destination, webRequest);
            if (destination == PlayerApi.ROOMS_DESTINATION) return this.OnRooms(session, content);

            if (!session.InRoom(destination))
            {
                if (message.Type == MessageType.Request)
                    throw new InvalidOperationException(string.Format("Destination '{0}' is unavailable.", destination));
                session.SendEvent(destination, new DestinationUnavalableEvent { Destination = destination });
                return null;
            }

            if (destination.StartsWith(PlayerApi.PLAYER_ROOM_ID_PREFIX, StringComparison.OrdinalIgnoreCase))
                return this.server.PlayerRooms.Handle(session, content);
            if (destination == PlayerApi.MATCHMAKER_ROOM_ID)
                return this.server.Matchmaker.Handle(session, content);
            if (destination.StartsWith(PlayerApi.CLAN_ROOM_ID_PREFIX, StringComparison.OrdinalIgnoreCase))
                return this.server.Clans.HandleRoom(session, destination.Substring(PlayerApi.CLAN_ROOM_ID_PREFIX.Length), content);
            return this.server.Battles.Handle(session, destination, content);
        }

        private object OnRooms(Session session, object content)
        {
            var join = content as JoinRoomRequest;
            if (join != null)
            {
                if (!this.CanJoin(session.Account, join.RoomId))
                    throw new InvalidOperationException(string.Format("Room '{0}' is not available to account '{1}'.", join.RoomId, session.Account.Id));
                session.Join(join.RoomId);
                return new JoinRoomResponse { Result = RoomJoinResult.Success };
            }

            var leave = content as LeaveRoomRequest;
            if (leave != null)
            {
                session.Leave(leave.RoomId);
                if (leave.RoomId == PlayerApi.MATCHMAKER_ROOM_ID) this.server.Matchmaker.Remove(session.Account);
                return new LeaveRoomResponse();
            }

            var status = content as RoomStatusRequest;
            if (status != null)
                return new SuccessResponse { Success = session.InRoom(status.RoomId) && this.CanJoin(session.Account, status.RoomId) };

            throw new InvalidOperationException(string.Format("Unknown request '{0}'.", content));
        }

        private bool CanJoin(Account account, string roomId)
        {
            if (roomId == null) return false;
            if (roomId == PlayerApi.MATCHMAKER_ROOM_ID) return true;
            if (roomId.StartsWith(PlayerApi.PLAYER_ROOM_ID_PREFIX, StringComparison.OrdinalIgnoreCase))
                return string.Equals(roomId.Substring(PlayerApi.PLAYER_ROOM_ID_PREFIX.Length), account.Id, StringComparison.OrdinalIgnoreCase);
            if (roomId.StartsWith(PlayerApi.CLAN_ROOM_ID_PREFIX, StringComparison.OrdinalIgnoreCase))
                return this.server.Clans.IsMember(roomId.Substring(PlayerApi.CLAN_ROOM_ID_PREFIX.Length), account);
            return this.server.Battles.IsParticipant(roomId, account);
        }
    }
}
