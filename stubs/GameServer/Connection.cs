// Stand-in for the game's server: one open WebSocket of a client's message channel; frames go out from a single writer.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Evrino.MadDogs.Server.Api.Channels;

namespace GameServer
{
    public sealed class Connection
    {
        private readonly WebSocket socket;
        private readonly Channel<MessageEnvelope> outgoing = Channel.CreateUnbounded<MessageEnvelope>(new UnboundedChannelOptions { SingleReader = true });

        public Connection(WebSocket socket)
        {
            this.socket = socket;
        }

        public void Post(MessageEnvelope envelope)
        {
            this.outgoing.Writer.TryWrite(envelope);
        }

        public void Complete()
        {
            this.outgoing.Writer.TryComplete();
        }

        public async Task WriteAsync()
        {
            var reader = this.outgoing.Reader;
            while (await reader.WaitToReadAsync())
            {
                MessageEnvelope envelope;
                while (reader.TryRead(out envelope))
                {
                    if (this.socket.State != WebSocketState.Open) return;
                    var bytes = Wire.Pack(envelope);
                    await this.socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Binary, true, CancellationToken.None);
                }
            }
            if (this.socket.State == WebSocketState.Open)
                await this.socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "closed", CancellationToken.None);
        }

        public async Task<MessageEnvelope> ReceiveAsync()
        {
            var buffer = new byte[8192];
            var message = new MemoryStream();
            while (true)
            {
                var result = await this.socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close) return null;
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage) continue;

                var data = message.GetBuffer();
                var length = (int)message.Length;
                return result.MessageType == WebSocketMessageType.Binary ? Wire.Unpack(data, length) : Wire.UnpackText(data, length);
            }
        }
    }
}
