/*
 * Sends requests and events over a MessageChannel and matches incoming responses to the requests
 * waiting for them. Each request is sent first, then registered by its envelope Number with a
 * Promise. If it has a timeout, it also goes into a deadline-sorted list that one timer drains.
 * CompleteRequest, a timeout, a channel reset or Dispose settles that promise, and PendingRequest
 * ignores any later attempt. The untyped result is then cast to the caller's response type, and
 * ErrorResponse, null or a mismatched type becomes a ServerException failure.
 */
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using Evrino.MadDogs.Server;
using Evrino.MadDogs.Server.Api.Channels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Assets.Scripts.Game.Net
{
    public class MessageSender : IDisposable
    {
        #region Fields

        private readonly MessageChannel channel;
        /// <summary>
        /// Pending requests keyed by envelope Number; an entry is removed when its response
        /// arrives, on reset or on Dispose, and a timeout removes only the deadline entry.
        /// </summary>
        private readonly Dictionary<int, PendingRequest> responseCallbacks;
        /// <summary>
        /// Deadlines in ascending order; keys must be unique, so RegisterResponseCallback nudges
        /// equal deadlines apart by one tick. The list is also the lock object for timer work.
        /// </summary>
        private readonly SortedList<DateTime, PendingRequest> timeoutQueue;
        private readonly ILog log;
        private readonly UnityTimer timeoutTimer;
        private readonly SynchronizationContext syncContext;
        /// <summary>
        /// 0 while live and 1 after Dispose; an int so Interlocked.CompareExchange can flip it
        /// once.
        /// </summary>
        private volatile int disposed;

        #endregion

        #region Constructor
        public MessageSender(MessageChannel channel)
        {
            if (channel == null) throw new ArgumentNullException("channel");

            this.responseCallbacks = new Dictionary<int, PendingRequest>();
            this.timeoutQueue = new SortedList<DateTime, PendingRequest>();
            this.channel = channel;
            this.timeoutTimer = new UnityTimer(this.OnTimeout);
            // Captured here so that timeouts raised by the timer can be posted back to this
            // context.
            this.syncContext = Plugins.Async.UnitySynchronizationContext.GetOrCreate(); 

            this.log = Plugins.Logs.UnityLogManager.Default.GetLogger(typeof(MessageSender));

            // A channel reset fails every pending request through OnReset.
            channel.Reset += (sender, args) =>
            {
                this.OnReset();
            };
        }

        #endregion

        #region Properties

        public Boolean IsDisposed { get { return this.disposed > 0; } }

        #endregion

        #region Methods

        /// <summary>
        /// The default zero timeout means no deadline: the promise waits for a response, a reset or
        /// Dispose.
        /// </summary>
        public Promise<ResponseT> SendRequest<ResponseT>(string destination, object requestContent, TimeSpan timeout = new TimeSpan())
        {
            if (destination == null) throw new ArgumentNullException("destination");
            if (requestContent == null) throw new ArgumentNullException("requestContent");
            this.ThrowIfDisposed();
            var message = new MessageEnvelope
            {
                Type = MessageType.Request,
                Destination = destination,
                Content = requestContent,
            };
            this.SendMessage(message);
            // Registration comes after the send and reads the envelope's Number at that point, so
            // the id is whatever Number the envelope holds once channel.SendMessage returns.
            var responseTask = this.RegisterResponseCallback(message, timeout);
            return MessageSender.CastResponseAsync<ResponseT>(responseTask);
        }

        public void SendEvent(string destination, object eventContent)
        {
            if (destination == null) throw new ArgumentNullException("destination");
            if (eventContent == null) throw new ArgumentNullException("eventContent");

            this.ThrowIfDisposed();
            var message = new MessageEnvelope
            {
                Type = MessageType.Event,
                Destination = destination,
                Content = eventContent,
            };
            this.SendMessage(message);
        }

        public void SendMessage(MessageEnvelope messageEnvelope)
        {
            if (messageEnvelope == null) throw new ArgumentNullException("messageEnvelope");
            this.ThrowIfDisposed();

            this.channel.SendMessage(messageEnvelope);
        }

        public void CompleteRequest(Int32 requestId, object responseContent)
        {
            if (responseContent == null) throw new ArgumentNullException("responseContent");
            this.ThrowIfDisposed();

            PendingRequest pendingRequest;
            if (!this.responseCallbacks.TryGetValue(requestId, out pendingRequest))
            {
                if (this.log.IsDebugEnabled)
                    this.log.Debug(String.Format(
                        "An invalid Response message received. There is no registered callback for request with id '{0}'.",
                        requestId));
                return;
            }

            this.responseCallbacks.Remove(requestId);
            pendingRequest.SetResult(responseContent);
        }

        private Promise<object> RegisterResponseCallback(MessageEnvelope messageEnvelope, TimeSpan timeout)
        {
            if (messageEnvelope == null) throw new ArgumentNullException("messageEnvelope");

            var pendingRequest = new MessageSender.PendingRequest(messageEnvelope);

            if (this.responseCallbacks.ContainsKey(pendingRequest.Id))
                pendingRequest.SetError(new InvalidOperationException(String.Format("There is already registered request with id {0}.", messageEnvelope.Number)));

            this.responseCallbacks.Add(messageEnvelope.Number, pendingRequest);
            if (timeout > TimeSpan.Zero)
            {
                lock (this.timeoutQueue)
                {
                    // Example: two requests registered in the same tick with equal timeouts get
                    // deadlines one tick, 100 ns, apart.
                    var endOfLife = DateTime.UtcNow + timeout;
                    while (this.timeoutQueue.ContainsKey(endOfLife))
                    {
                        endOfLife += new TimeSpan(1);
                    }
                    this.timeoutQueue.Add(endOfLife, pendingRequest);
                    // Rearms the timer for the earliest deadline, which may be the one just added.
                    this.SetTimeoutTimer();
                }
            }
            // If Dispose has already run, the promise is failed here rather than left waiting.
            if (this.disposed >= 1)
                pendingRequest.SetError(new ObjectDisposedException(this.GetType().FullName));

            return pendingRequest.Completion;
        }

        private void OnTimeout(Object state)
        {
            lock (this.timeoutQueue)
            {
                // Because keys are sorted, this removes every passed deadline, earliest first, and
                // stops at the first one still in the future.
                while (this.timeoutQueue.Count > 0 && this.timeoutQueue.Keys[0] < DateTime.UtcNow)
                {
                    var pendingRequest = this.timeoutQueue.Values[0];
                    this.timeoutQueue.RemoveAt(0);

                    if (!pendingRequest.Completion.IsCompleted)
                        syncContext.Post(r => ((PendingRequest)r).SetTimeout(), pendingRequest);
                }
                this.SetTimeoutTimer();
            }
        }

        private void SetTimeoutTimer()
        {
            if (this.timeoutQueue.Count == 0)
            {
                this.timeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            else
            {
                // Example: a deadline 250.4 ms away gives 250; a deadline already passed gives
                // zero or a negative value, which is clamped to 1 ms so the timer fires promptly.
                var timespan = (Int32)(this.timeoutQueue.Keys[0] - DateTime.UtcNow).TotalMilliseconds;
                this.timeoutTimer.Change(Math.Max(1, timespan), Timeout.Infinite);
            }
        }

        private void OnReset()
        {
            // One shared exception fails every pending request; the timeout list is emptied and
            // the timer disarmed afterwards.
            var exception = new InvalidOperationException("Connection was lost.");
            foreach (var pendingRequest in this.responseCallbacks)
            {
                pendingRequest.Value.SetError(exception);
            }
            this.responseCallbacks.Clear();
            this.timeoutQueue.Clear();
            this.SetTimeoutTimer();
        }

        /// <summary>
        /// When the source is already complete, the cast runs now and its result or unwrapped error
        /// settles a new promise. Otherwise the promise returned by ContinueWith, which runs the
        /// same cast later, is returned directly.
        /// </summary>
        protected static Promise<T> CastResponseAsync<T>(Promise<object> requestTask)
        {
            var outerRequestTask = new Promise<T>();
            try
            {
                if (requestTask.IsCompleted)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    outerRequestTask.SetResult(MessageSender.CastResponseSync<T>(requestTask));
                }
                else
                {
                    return requestTask.ContinueWith(MessageSender.CastResponseSync<T>);
                }
            }
            catch (Exception error)
            {
                outerRequestTask.SetFailed(ExceptionUtils.Unwrap(error));
            }
            return outerRequestTask;
        }

        protected static T CastResponseSync<T>(Promise<object> requestTask)
        {
            if (requestTask == null) throw new ArgumentNullException("requestTask");

            var response = requestTask.GetResult();
            if (response == null)
            {
                throw new ServerException(String.Format("A null response is received while '{0}' is expected.", typeof(T)));
            }
            // ErrorResponse is tested before the type check, so it becomes a failure even when T
            // is object and could hold it.
            if (response is ErrorResponse)
            {
                throw new ServerException(ServerErrorSeverity.Error, ((ErrorResponse)response).Message ?? "An error occurred while executing request.");
            }
            if (!(response is T))
            {
                throw new ServerException(String.Format("A invalid response type is received '{0}' while '{1}' is expected.", response.GetType(), typeof(T)));
            }
            return (T)response;
        }

        private void ThrowIfDisposed()
        {
            if (this.IsDisposed)
                throw new ObjectDisposedException(this.GetType().FullName);
        }

        public void Dispose()
        {
            // Only the first call moves disposed from 0 to 1; every later call returns at once.
            if (Interlocked.CompareExchange(ref this.disposed, 1, 0) != 0)
                return;

            if (this.log.IsDebugEnabled) this.log.Debug(typeof(MessageSender).Name + " has been disposed.");

            this.timeoutTimer.Dispose();
            this.timeoutQueue.Clear();

            // A snapshot array is walked while failing the promises, and the live dictionary is
            // cleared afterwards.
            var requests = this.responseCallbacks.ToArray();
            foreach (var request in requests)
            {
                request.Value.SetError(new ObjectDisposedException(this.GetType().FullName));
            }
            this.responseCallbacks.Clear();
        }
        #endregion

        private class PendingRequest
        {
            /// <summary>
            /// Shared by every timed-out request; it is created once by a throw and catch, so it
            /// carries a stack trace.
            /// </summary>
            private static TimeoutException TimeoutException;

            private readonly MessageEnvelope requestMessage;
            private readonly DateTime startTime;

            public readonly int Id;
            public readonly Promise<object> Completion;

            public PendingRequest(MessageEnvelope requestMessage)
            {
                if (requestMessage == null)
                    throw new ArgumentNullException("requestMessage");

                this.Completion = new Promise<object>();
                this.requestMessage = requestMessage;
                this.Id = requestMessage.Number;
                this.startTime = DateTime.UtcNow;
            }

            public void SetTimeout()
            {
                if (this.Completion.IsCompleted) return;
                if (TimeoutException == null)
                {
                    try { throw new TimeoutException(); }
                    catch (TimeoutException e) { TimeoutException = e; }
                }
                this.Completion.TrySetFailed(TimeoutException);
            }

            public void SetError(Exception error)
            {
                if (error == null) throw new ArgumentNullException("error");
                if (this.Completion.IsCompleted) return;
                this.Completion.TrySetFailed(error);
            }

            public void SetResult(Object result)
            {
                if (this.Completion.IsCompleted) return;
                // A null result becomes an ErrorResponse, which CastResponseSync then turns into a
                // ServerException.
                this.Completion.TrySetResult(result ?? new ErrorResponse("No result is provided."));
            }

            public override string ToString()
            {
                if (this.Completion.IsCompleted)
                    return string.Format("Complete request, id: {0}, content: ({1}), state: {2}, elapsed time: {3}",
                        this.Id, this.requestMessage.Content, !this.Completion.HasErrors ? "(success)" : "(failed)", DateTime.UtcNow - this.startTime);
                return string.Format("Pending request, id: {0}, content: ({1}), elapsed time: {2}",
                        this.Id, this.requestMessage.Content, DateTime.UtcNow - this.startTime);
            }
        }
    }
}
