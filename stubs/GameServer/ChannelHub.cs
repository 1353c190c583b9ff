// Stand-in for the game's server: the WebSocket message channel. It checks the auth token, runs the handshake the client
// expects (ConnectRequest -> ConnectResponse -> ConnectReadyAcknowledge both ways), pings every few seconds, and hands
// each new client request or event to the router.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Evrino.MadDogs.Server.Api.Channels;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public sealed class ChannelHub
    {
        private static readonly TimeSpan PingInterval = TimeSpan.FromSeconds(4);

        private readonly AccountStore accounts;
        private readonly ConcurrentDictionary<string, Session> sessions = new ConcurrentDictionary<string, Session>(StringComparer.Ordinal);
        private readonly ConcurrentDictionary<string, Session> current = new ConcurrentDictionary<string, Session>(StringComparer.OrdinalIgnoreCase);
        private readonly Timer pingTimer;

        public ChannelHub(AccountStore accounts)
        {
            this.accounts = accounts;
            this.pingTimer = new Timer(_ => this.PingAll(), null, PingInterval, PingInterval);
        }

        public Router Router { get; set; }

        public Session Find(string accountId)
        {
            Session session;
            return accountId != null && this.current.TryGetValue(accountId, out session) ? session : null;
        }

        public void SendToRoom(string accountId, string roomId, object content)
        {
            var session = this.Find(accountId);
            if (session != null && session.InRoom(roomId)) session.SendEvent(roomId, content);
        }

        public void CloseRoom(string accountId, string roomId)
        {
            var session = this.Find(accountId);
            if (session != null && session.Leave(roomId)) session.SendEvent(roomId, new DestinationUnavalableEvent { Destination = roomId });
        }

        public async Task AcceptAsync(HttpContext context)
        {
            var token = context.Request.Query["authToken"].ToString();
            var account = this.accounts.Authenticate(token) ?? this.accounts.Authenticate(Uri.UnescapeDataString(token));
            if (account == null)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }

            using (var socket = await context.WebSockets.AcceptWebSocketAsync())
            {
                var connection = new Connection(socket);
                var writing = connection.WriteAsync();
                Session session = null;
                try
                {
                    var hello = await connection.ReceiveAsync();
                    var request = hello == null ? null : hello.Content as ConnectionEvent;
                    if (hello == null || hello.Type != MessageType.ConnectRequest || request == null) return;

                    session = this.Open(account, request);
                    connection.Post(new MessageEnvelope
                    {
                        Type = MessageType.ConnectResponse,
                        Content = new ConnectionEvent(session.ConnectionId, session.LastReceived, session.LastSent)
                    });

                    var ready = await connection.ReceiveAsync();
                    if (ready == null || ready.Type != MessageType.ConnectReadyAcknowledge) return;
                    connection.Post(new MessageEnvelope { Type = MessageType.ConnectReadyAcknowledge });

                    var clientLastReceived = session.ConnectionId == request.ConnectionId ? request.LastReceivedMessageNumber : 0;
                    session.Attach(connection, clientLastReceived);
                    Console.WriteLine("Channel '{0}' of account '{1}' is connected.", session.ConnectionId, account.Id);

                    MessageEnvelope message;
                    while ((message = await connection.ReceiveAsync()) != null)
                    {
                        if (!this.OnMessage(session, message)) break;
                    }
                }
                catch (Exception error)
                {
                    Console.WriteLine("Channel of account '{0}' is closed: {1}", account.Id, error.Message);
                }
                finally
                {
                    if (session != null) session.Detach(connection);
                    connection.Complete();
                    try { await writing; } catch (Exception) { }
                }
            }
        }

        private Session Open(Account account, ConnectionEvent request)
        {
            Session session;
            if (request.ConnectionId == null || !this.sessions.TryGetValue(request.ConnectionId, out session) || session.Account != account)
            {
                var connectionId = request.LastReceivedMessageNumber == 0 && !string.IsNullOrEmpty(request.ConnectionId) && !this.sessions.ContainsKey(request.ConnectionId)
                    ? request.ConnectionId
                    : Guid.NewGuid().ToString("N");
                session = new Session(connectionId, account);
                this.sessions[connectionId] = session;
            }

            Session previous;
            if (this.current.TryGetValue(account.Id, out previous) && previous != session)
            {
                Session removed;
                this.sessions.TryRemove(previous.ConnectionId, out removed);
                this.Router.OnSessionClosed(previous);
            }
            this.current[account.Id] = session;
            return session;
        }

        private bool OnMessage(Session session, MessageEnvelope message)
        {
            switch (message.Type)
            {
                case MessageType.PongResponse:
                    var pong = message.Content as PongResponse;
                    if (pong != null) session.Acknowledge(pong.LastReceivedMessageNumber);
                    return true;
                case MessageType.CloseRequest:
                    return false;
                case MessageType.Request:
                case MessageType.Response:
                case MessageType.Event:
                    if (session.Take(message.Number) && message.Type != MessageType.Response)
                        this.Router.Dispatch(session, message);
                    return true;
                default:
                    return true;
            }
        }

        private void PingAll()
        {
            foreach (var session in this.current.Values)
                session.Ping(new PingRequest { ServerTime = DateTime.UtcNow });
        }
    }
}
