// Stand-in for BestHTTP.WebSocket.WebSocket, handing on to System.Net.WebSockets.ClientWebSocket. It connects and
// receives on the thread pool and raises every callback through the SynchronizationContext current at creation.
// Each Open ends in exactly one OnClosed or OnError.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugins;

namespace BestHTTP.WebSocket
{
    public sealed class WebSocket
    {
        private const int CloseTimeoutMilliseconds = 5000;

        private readonly SynchronizationContext context;
        private readonly ClientWebSocket socket = new ClientWebSocket();
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private readonly object sendLock = new object();
        private Task sending = Task.CompletedTask;
        private volatile bool open;
        private volatile bool closeRequested;
        private Exception sendError;
        private int started;

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketBinaryDelegate OnBinary;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;

        public WebSocket(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException("uri");

            this.context = SynchronizationContext.Current;
            this.InternalRequest = new HTTPRequest(uri);
        }

        public HTTPRequest InternalRequest { get; private set; }

        public bool IsOpen { get { return this.open; } }

        public void Open()
        {
            if (Interlocked.Exchange(ref this.started, 1) != 0)
                throw new InvalidOperationException("The WebSocket has already been opened.");

            Task.Run(this.RunAsync);
        }

        public void Send(byte[] buffer, ulong offset, ulong count)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (!this.open) throw new InvalidOperationException("The WebSocket is not open.");

            var data = new byte[count];
            Buffer.BlockCopy(buffer, checked((int)offset), data, 0, checked((int)count));
            this.Enqueue(() => this.socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CancellationToken.None));
        }

        public void Close()
        {
            if (this.closeRequested) return;
            this.closeRequested = true;

            if (!this.open)
            {
                this.cancellation.Cancel();
                return;
            }
            this.Enqueue(() => this.socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None));
            this.cancellation.CancelAfter(CloseTimeoutMilliseconds);
        }

        private void Enqueue(Func<Task> operation)
        {
            lock (this.sendLock)
                this.sending = this.SendAfterAsync(this.sending, operation);
        }

        private async Task SendAfterAsync(Task previous, Func<Task> operation)
        {
            await previous.ConfigureAwait(false);
            try
            {
                await operation().ConfigureAwait(false);
            }
            catch (Exception error)
            {
                // A failed send breaks the connection; the receive loop reports it.
                this.sendError = error;
                this.cancellation.Cancel();
            }
        }

        private async Task RunAsync()
        {
            try
            {
                // Only the Uri of InternalRequest reaches ConnectAsync, so headers or other
                // settings put on that request are not sent with the handshake in this stub,
                // unlike BestHTTP, which sends its internal request as the upgrade request.
                await this.socket.ConnectAsync(this.InternalRequest.Uri, this.cancellation.Token).ConfigureAwait(false);
                this.open = true;
                this.Raise(() => { if (this.OnOpen != null) this.OnOpen(this); });

                var buffer = new byte[16 * 1024];
                var message = new MemoryStream();
                while (true)
                {
                    var result = await this.socket.ReceiveAsync(new ArraySegment<byte>(buffer), this.cancellation.Token).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        this.open = false;
                        if (this.socket.State == WebSocketState.CloseReceived)
                            this.Enqueue(() => this.socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None));
                        var code = (ushort)(result.CloseStatus ?? WebSocketCloseStatus.Empty);
                        var reason = result.CloseStatusDescription ?? string.Empty;
                        this.Raise(() => { if (this.OnClosed != null) this.OnClosed(this, code, reason); });
                        break;
                    }

                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;

                    var data = message.ToArray();
                    message.SetLength(0);
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        var text = Encoding.UTF8.GetString(data);
                        this.Raise(() => { if (this.OnMessage != null) this.OnMessage(this, text); });
                    }
                    else
                    {
                        this.Raise(() => { if (this.OnBinary != null) this.OnBinary(this, data); });
                    }
                }
            }
            catch (Exception receiveError)
            {
                this.open = false;
                var error = this.sendError ?? receiveError;
                if (this.closeRequested)
                    this.Raise(() => { if (this.OnClosed != null) this.OnClosed(this, (ushort)WebSocketCloseStatus.NormalClosure, "Closed by the client."); });
                else
                    this.Raise(() => { if (this.OnError != null) this.OnError(this, error); });
            }

            await this.sending.ConfigureAwait(false);
            this.socket.Dispose();
        }

        private void Raise(Action callback)
        {
            MainThread.Post(this.context, callback);
        }
    }
}
