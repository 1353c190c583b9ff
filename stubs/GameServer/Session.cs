// Stand-in for the game's server: the server half of one client's message channel. It numbers what it sends, keeps it
// until the client acknowledges it (pong or handshake) and sends it again on reconnection; it drops client messages it
// has already taken.
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Server.Api.Channels;

namespace GameServer
{
    public sealed class Session
    {
        private readonly object sync = new object();
        private readonly SortedDictionary<int, MessageEnvelope> unacknowledged = new SortedDictionary<int, MessageEnvelope>();
        private readonly HashSet<string> rooms = new HashSet<string>();
        private Connection connection;
        private int lastSent;
        private int lastReceived;

        public Session(string connectionId, Account account)
        {
            this.ConnectionId = connectionId;
            this.Account = account;
        }

        public string ConnectionId { get; private set; }
        public Account Account { get; private set; }

        public int LastReceived
        {
            get { lock (this.sync) return this.lastReceived; }
        }

        public int LastSent
        {
            get { lock (this.sync) return this.lastSent; }
        }

        public bool Take(int number)
        {
            lock (this.sync)
            {
                if (number <= this.lastReceived) return false;
                this.lastReceived = number;
                return true;
            }
        }

        public void Acknowledge(int number)
        {
            lock (this.sync)
            {
                foreach (var acknowledged in this.unacknowledged.Keys.TakeWhile(n => n <= number).ToList())
                    this.unacknowledged.Remove(acknowledged);
            }
        }

        public void Send(MessageEnvelope envelope)
        {
            lock (this.sync)
            {
                envelope.Number = ++this.lastSent;
                this.unacknowledged[envelope.Number] = envelope;
                if (this.connection != null) this.connection.Post(envelope);
            }
        }

        public void SendEvent(string destination, object content)
        {
            this.Send(new MessageEnvelope { Type = MessageType.Event, Destination = destination, Content = content });
        }

        public void Ping(PingRequest ping)
        {
            lock (this.sync)
            {
                ping.LastReceivedMessageNumber = this.lastReceived;
                if (this.connection != null) this.connection.Post(new MessageEnvelope { Type = MessageType.PingRequest, Content = ping });
            }
        }

        public void Attach(Connection newConnection, int clientLastReceived)
        {
            lock (this.sync)
            {
                this.connection = newConnection;
                this.Acknowledge(clientLastReceived);
                foreach (var envelope in this.unacknowledged.Values)
                    newConnection.Post(envelope);
            }
        }

        public void Detach(Connection oldConnection)
        {
            lock (this.sync)
            {
                if (this.connection == oldConnection) this.connection = null;
            }
        }

        public bool InRoom(string roomId)
        {
            lock (this.rooms) return this.rooms.Contains(roomId);
        }

        public void Join(string roomId)
        {
            lock (this.rooms) this.rooms.Add(roomId);
        }

        public bool Leave(string roomId)
        {
            lock (this.rooms) return this.rooms.Remove(roomId);
        }
    }
}
