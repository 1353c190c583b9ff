/*
 * Base for a client of one server room: it sends events and requests tagged with the room id
 * through the player API's sender, and it passes connection loss and restore to overridable
 * handlers. An integer state changed with Interlocked moves from live to abandoned on LeaveAsync,
 * or to disposed on Dispose. Once the state leaves live, sending through the room throws. Dispose
 * leaves the room itself if LeaveAsync was never called, then unhooks the handlers and raises
 * Disposed.
 */
namespace Assets.Scripts.Game.Net
{
    using Evrino.MadDogs;
    using Evrino.MadDogs.Game.Events;
    using Evrino.MadDogs.Server.Api.Channels;
    using Plugins.Logs;
    using System;
    using System.Threading;
    using Plugins.Async;

    public abstract class RoomClient : IDisposable
    {
        /// <summary>
        /// The state only moves upward: live to abandoned or disposed, and abandoned to disposed.
        /// </summary>
        private const int STATE_LIVE = 0;
        private const int STATE_ABANDONED = 1;
        private const int STATE_DISPOSED = 2;

        protected readonly ILog Log;
        private readonly PlayerApi playerApi;
        private int state;

        protected RoomClient(string roomId, PlayerApi playerApi)
        {
            if (roomId == null) throw new ArgumentNullException("roomId");
            if (playerApi == null) throw new ArgumentNullException("playerApi");

            // The logger is named after the runtime type, so derived rooms log under their own
            // name.
            this.Log = UnityLogManager.Default.GetLogger(GetType());
            this.RoomId = roomId;
            this.playerApi = playerApi;
            // These handlers stay hooked until Dispose(bool) removes them.
            this.playerApi.ConnectionLost += this.OnConnectionLost;
            this.playerApi.ConnectionEstablished += this.OnConnectionEstablished;

            if (this.Log.IsInfoEnabled)
                this.Log.InfoFormat("{0}({1}) has been created.", this.GetType().Name, this.RoomId);
        }

        #region Events

        public event EventHandler Disposed;

        #endregion
        #region Properties

        public string RoomId { get; private set; }
        /// <summary>
        /// True both after LeaveAsync and after Dispose.
        /// </summary>
        public bool IsAbandoned { get { return this.state > STATE_LIVE; } }

        #endregion

        protected abstract void EmitEvent(IEvent eventToEmit);

        /// <summary>
        /// Throws InvalidOperationException once the room has been left or disposed.
        /// </summary>
        protected void SendEvent(object content)
        {
            if (content == null) throw new ArgumentNullException("content");

            this.ThrowIfAbandoned();
            this.playerApi.Sender.SendEvent(this.RoomId, content);
        }

        /// <summary>
        /// Same guard as SendEvent; the timeout is handed to the sender as given.
        /// </summary>
        protected Promise<ResponseT> SendRequestAsync<ResponseT>(object content, TimeSpan timeout = default(TimeSpan))
        {
            if (content == null) throw new ArgumentNullException("content");

            this.ThrowIfAbandoned();
            return this.playerApi.Sender.SendRequest<ResponseT>(this.RoomId, content, timeout);
        }

        public abstract Promise<object> AcceptMessageAsync(object messageContent);

        public Promise LeaveAsync()
        {
            // Only the first call made while live sends the leave request and returns its promise;
            // later calls, or calls after Dispose, get an already fulfilled promise.
            if (Interlocked.CompareExchange(ref this.state, STATE_ABANDONED, STATE_LIVE) == STATE_LIVE)
                return this.playerApi.Sender.SendRequest<LeaveRoomResponse>("Rooms", new LeaveRoomRequest(this.RoomId));
            return Promise.Fulfilled;
        }

        protected virtual void OnConnectionLost(object sender, ConnectionEventArgs eventArgs) { }

        protected virtual void OnConnectionEstablished(object sender, ConnectionEventArgs eventArgs) { }

        protected void ThrowIfAbandoned()
        {
            if (this.IsAbandoned) throw new InvalidOperationException(this.GetType().Name + " is abandoned and can't be used.");
        }

        protected virtual void Dispose(bool isDisposed)
        {
            this.playerApi.ConnectionLost -= this.OnConnectionLost;
            this.playerApi.ConnectionEstablished -= this.OnConnectionEstablished;

            try
            {
                // Disposed handlers run once and are then cleared; an exception from a handler is
                // logged and does not stop disposal.
                var disposed = this.Disposed;
                if (disposed != null) disposed(this, EventArgs.Empty);
                this.Disposed = null;
            }
            catch (Exception ex)
            {
                if (this.Log.IsErrorEnabled)
                    this.Log.Error("An error occurred while raising 'Disposed' event.", ex);
            }

            if (this.Log.IsInfoEnabled)
                this.Log.InfoFormat("{0}({1}) has been disposed.", this.GetType().Name, this.RoomId);
        }

        public void Dispose()
        {
            // The exchange lets only one call get past this check; a room never left is left with
            // a one-way event to Rooms instead of a request.
            var previousState = Interlocked.Exchange(ref this.state, STATE_DISPOSED);
            if (previousState == STATE_DISPOSED) return;

            if (previousState == STATE_LIVE)
                this.playerApi.Sender.SendEvent("Rooms", new LeaveRoomRequest(this.RoomId));

            this.Dispose(isDisposed: true);
        }
    }
}
