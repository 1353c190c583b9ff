/*
 * Keeps a numbered, ordered message channel to a server that outlives individual transport
 * connections. SendMessage gives each outgoing message the next sequence number and holds it in an
 * out window until the server acknowledges it. Incoming data messages go through an in window and
 * are released in order to an async queue that ReceiveMessageAsync reads. Either an HTTP polling
 * loop or the nested WebSocketConnection carries the traffic. A handshake or polling reply that
 * carries a different connection id resets both windows and raises Reset, and server pings update
 * the server clock and trigger resends. Dispose runs once; it stops the ping check and closes the
 * incoming queue with an ObjectDisposedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Assets.Plugins.Async;
using Assets.Plugins.Http;
using Assets.Plugins.Logs;
using BestHTTP.WebSocket;
using Evrino.MadDogs.Server.Api.Channels;
using GameDevWare.Serialization;
using System.IO.Compression;
using ILog = Evrino.MadDogs.ILog;

namespace Assets.Scripts.Game.Net
{
	public sealed partial class MessageChannel: IDisposable
	{
		/// <summary>
		/// How long CloseCoroutine waits for the incoming queue to drain before it disposes the
		/// channel anyway.
		/// </summary>
		private static readonly TimeSpan CloseTimeout          = TimeSpan.FromSeconds(5);
		/// <summary>
		/// Longest allowed gap between server pings before PingTimeoutCheckAsync drops a connected
		/// WebSocket.
		/// </summary>
		private static readonly TimeSpan PingTimeout           = TimeSpan.FromSeconds(30);
		private static readonly TimeSpan MaxInactivityWindow   = TimeSpan.FromSeconds(10);
		/// <summary>
		/// Bounds for the HTTP polling delay, which moves between them in one-second steps.
		/// </summary>
		private static readonly TimeSpan MinPushDelay          = TimeSpan.FromSeconds(1);
		private static readonly TimeSpan MaxPushDelay          = TimeSpan.FromSeconds(3);
		/// <summary>
		/// Capacity given to both windows and the limit on pooled MemoryStreams.
		/// </summary>
		private const    int MAX_BUFFERS                       = 100;

		private readonly ILog                                      log                     = UnityLogManager.Default.GetLogger(typeof(MessageChannel));
		/// <summary>
		/// Pool of reusable streams for TakeBuffer and ReturnBuffer, locked on itself.
		/// </summary>
		private readonly Queue<MemoryStream>                       buffers;
		/// <summary>
		/// Reorders incoming messages by Number. Code that touches it locks on the window itself.
		/// </summary>
		private readonly MessageInQueue                            inWindow;
		/// <summary>
		/// Holds sent messages for resending. FirstMessageNumber + 1 is where polling starts
		/// writing, and PushHead moves the head to the number the remote acknowledged.
		/// </summary>
		private readonly MessageOutQueue                           outWindow;
		/// <summary>
		/// Ordered output read by ReceiveMessageAsync. Dispose closes it.
		/// </summary>
		private readonly AsyncQueue<MessageEnvelope>               incomingMessages;
		/// <summary>
		/// Runs for the channel's lifetime and is completed in Dispose.
		/// </summary>
		private readonly Promise                                   pingCheckCoroutine;

		private          DateTime          lastActivityTime;
		private          WebSocketConnection webSocketConnection;
		private          string            connectionId;
		/// <summary>
		/// Local time at which serverTime was taken. ServerTime pairs the two fields.
		/// </summary>
		private          DateTime          pingReceiveTime;
		private          DateTime          serverTime;
		/// <summary>
		/// 0 while live and 1 once disposed, switched by Interlocked in Dispose(bool).
		/// </summary>
		private volatile int               disposed;
		private          EventHandler      reset;
		/// <summary>
		/// Starts with a random GUID in hex as the connection id, which the server may replace
		/// during a handshake or a poll. The ping check coroutine starts right away.
		/// </summary>
		public MessageChannel()
		{
			this.connectionId             = HexConvert.ToHex(Guid.NewGuid().ToByteArray());
			this.incomingMessages         = new AsyncQueue<MessageEnvelope>();
			this.inWindow                 = new MessageInQueue(MAX_BUFFERS);
			this.outWindow                = new MessageOutQueue(MAX_BUFFERS);
			this.buffers                  = new Queue<MemoryStream>();
			this.serverTime               = DateTime.UtcNow;
			this.pingReceiveTime          = DateTime.UtcNow;
			this.pingCheckCoroutine       = new Coroutine<object>(this.PingTimeoutCheckAsync());

			if (this.log.IsDebugEnabled)
				this.log.Debug(string.Format("A new message channel (id: '{0}') is created.", this.connectionId));
		}
		/// <summary>
		/// Extrapolates from the last ping: if a ping reported 12:00:00 and 5 seconds have passed
		/// locally since, this returns 12:00:05. Before any ping, both fields hold construction
		/// time, so the result is close to UtcNow.
		/// </summary>
		public DateTime ServerTime
		{
			get { return this.serverTime.Add(DateTime.UtcNow - this.pingReceiveTime); }
		}
		public DateTime LastActivityTime
		{
			get { return this.lastActivityTime; }
		}
		/// <summary>
		/// lastActivityTime stays at its default value until the first activity, so this is false
		/// until a message, ping or successful poll arrives.
		/// </summary>
		public bool IsActive
		{
			get { return (DateTime.UtcNow - this.lastActivityTime) < MaxInactivityWindow; }
		}
		public bool IsDisposed
		{
			get { return this.disposed == 1; }
		}
		public bool IsEmpty
		{
			get { return this.incomingMessages.IsEmpty; }
		}

		~MessageChannel()
		{
			this.Dispose(false);
		}

		#region Subscribe/Unsubscribe/Push methods

		/// <summary>
		/// Picks the transport coroutine. For HttpPolling the returned promise ends only when the
		/// polling loop stops, either by disposal or by an exception.
		/// </summary>
		public Promise Connect(Uri connectionAddress, ConnectionTransport transport, TimeSpan timeout)
		{
			switch (transport)
			{
				case ConnectionTransport.WebSockets:
					return new Coroutine(this.WebSocketConnectAsync(connectionAddress, timeout));
				case ConnectionTransport.HttpPolling:
					return new Coroutine(this.HttpPollConnectAsync(connectionAddress, timeout));
				default:
					throw new InvalidOperationException(string.Format("Unknown {0} enumeration value '{1}'.", transport, typeof(ConnectionTransport).Name));
			}
		}
		/// <summary>
		/// Yields the next in-order data message. After Dispose the queue is closed with an
		/// ObjectDisposedException.
		/// </summary>
		public Promise<MessageEnvelope> ReceiveMessageAsync()
		{
			return this.incomingMessages.DequeueAsync();
		}
		/// <summary>
		/// The number is assigned under the outWindow lock, so concurrent callers get distinct
		/// consecutive numbers; if LastMessageNumber is 7, this message gets 8. The message stays
		/// in the window for resending, and the polling loop reads it from there, so only a
		/// WebSocket needs it queued directly.
		/// </summary>
		public void SendMessage(MessageEnvelope messageEnvelope)
		{
			if (messageEnvelope == null) throw new ArgumentNullException("messageEnvelope");

			lock (this.outWindow)
			{
				// assign new message number
				messageEnvelope.Number = this.outWindow.LastMessageNumber + 1;

				this.outWindow.Enqueue(messageEnvelope);
			}
			if (this.webSocketConnection != null)
				this.webSocketConnection.SendQueue.TryEnqueue(messageEnvelope);
		}

		#endregion Subscribe/Unsubscribe/Push methods

		#region Connection methods

		/// <summary>
		/// Polling loop that runs until disposal. Each round waits, then posts every unacknowledged
		/// outgoing message along with the last received number. It then reads the reply's
		/// messages, adopts a new connection id if one is given, and advances the acknowledged
		/// head.
		/// </summary>
		private IEnumerable HttpPollConnectAsync(Uri connectionAddress, TimeSpan timeout)
		{
			if (connectionAddress == null) throw new ArgumentNullException("connectionAddress");

			var httpClient   = new HttpClient(connectionAddress) { Timeout = timeout };
			var pushDelay    = MinPushDelay;
			
			var messagesProcessed = 0;

			while(IsDisposed == false)
			{
				// change delay depending on number of new messages
				if (messagesProcessed > 0) pushDelay = TimeSpan.FromTicks(Math.Max(MinPushDelay.Ticks, (pushDelay - TimeSpan.FromSeconds(1)).Ticks));
				else pushDelay = TimeSpan.FromTicks(Math.Min(MaxPushDelay.Ticks, (pushDelay + TimeSpan.FromSeconds(1)).Ticks));
				messagesProcessed = 0;

				// wait for push delay
				yield return Promise.Delayed(pushDelay);

				// preparing request
				var pushBuffer  = this.TakeBuffer();
				var pushContent = new MultipartContent(pushBuffer, this.log);

				// Begins at the first unacknowledged number and writes consecutive messages until
				// it hits a gap, a null entry, or content that refuses more. Each poll therefore
				// resends whatever the server has not yet acknowledged.
				var pushMessageNumber = this.outWindow.FirstMessageNumber + 1;
				while(IsDisposed == false)
				{
					MessageEnvelope message = null;
					// lock out window to safely read messages
					lock (this.outWindow)
					{
						if (this.outWindow.TryGet(pushMessageNumber, out message) == false || message == null) break;
					}

					if (pushContent.TryWriteMessage(message) == false) break;
					messagesProcessed++;
					pushMessageNumber++;
				}
				pushContent.EndWriteMessages();

				// The Content-Type parameters tell the server the last incoming number received
				// (our acknowledgement) and our connection id.
				var pushHeaders = new NameValueCollection
				{
					{ "Accept", "multipart/mixed" },
					{ "Accept", "application/octet-stream" },
					{ "Accept", "application/x-msgpack" },
					{ "LastKnownMessage", "application/x-msgpack" },
					{
						"Content-Type",
						pushContent.ContentType + ";" +
						"lastMessageNumber=" + this.inWindow.LastMessageNumber + ";" +
						"connectionId=" + Uri.EscapeUriString(this.connectionId)
					},
					{ "Content-Length", pushBuffer.Length.ToString() },
					{ "Connection", "keep-alive" },
					{ "Keep-Alive", "300" },
				};

				// IgnoreFault lets the yield complete without throwing. The error is checked only
				// after the buffer goes back to the pool.
				var postAsync = httpClient.Post(null, pushBuffer, pushHeaders);
				yield return postAsync.IgnoreFault();

				// buffer reusing
				pushBuffer.SetLength(0);
				this.ReturnBuffer(pushBuffer);

				// A transport failure ends the polling coroutine with the unwrapped error as the
				// inner exception.
				if (postAsync.HasErrors)
					throw new InvalidOperationException("HTTP poll failed due connection error. More detailed information in inner exception.", ExceptionUtils.Unwrap(postAsync.Error));

				this.UpdateActivityTime();

				// get response stream
				var response = postAsync.GetResult();
				var responseContentType = response.ContentType;
				Stream responseStream = null;
				// If the response stream cannot be obtained, the error is logged and the next
				// round starts. The delay then adapts using only the count of messages sent.
				try { responseStream = response.GetResponseStream(); }
				catch (Exception getResponseStreamError)
				{
					if (this.log.IsErrorEnabled) this.log.Error("HTTP poll failed due transport error. More detailed information in inner exception.", getResponseStreamError);
					continue;
				}

				// Status 409 ends polling with ConnectionClosedException, and any other non-200
				// status ends it with InvalidOperationException.
				if ((int)response.StatusCode == 409) throw new ConnectionClosedException();
				if ((int)response.StatusCode != 200) throw new InvalidOperationException(string.Format("Invalid status code [{0}] received from server. HTTP poll has stopped.", response.StatusCode));
				if (responseStream == null) continue;

				// read all response stream for content size is unknown
				if (responseStream is MemoryStream == false)
				{
					var tmpStream = new MemoryStream(response.ContentLength <= 0 ? 67107840 /* 64mb */ : (int)response.ContentLength);
					var buffer    = new byte[8192];

					int  read = 0;
					// Reads 8 KB chunks asynchronously, yielding on each IAsyncResult, until a
					// read returns 0 bytes.
					do
					{
						var readAsync = responseStream.BeginRead(buffer, 0, buffer.Length, r => {
							try { read = ((Stream)r.AsyncState).EndRead(r); }
							catch { /* ignore */ }
						}, responseStream);
						yield return readAsync;

						try { read = responseStream.EndRead(readAsync); }
						catch (Exception readResponseError)
						{
							if (this.log.IsErrorEnabled) this.log.Error("Failed to read response stream of HTTP push.", readResponseError);
							continue;
						}

						if (read > 0) tmpStream.Write(buffer, 0, read);
					} while (read > 0);
					responseStream.Dispose();

					responseStream = tmpStream;
				}

				var pushResponseContent = new MultipartContent((MemoryStream)responseStream, responseContentType, this.log);

				// check response content type
				/* app content id may differ from connection id provided by server in response,
				   so we must check it before we receive messages */
				var responseConnectionId = pushResponseContent.ContentTypeParams["connectionId"];
				if (string.IsNullOrEmpty(responseConnectionId) == false && 
				    string.Equals(this.connectionId, responseConnectionId, StringComparison.Ordinal) == false)
				{
					if (this.log.IsInfoEnabled)
						this.log.Info(string.Format("Message channel (id: '{0}') has been reset. New connection id: {1}.", this.connectionId, responseConnectionId));
					
					this.connectionId = responseConnectionId;

					lock (this.inWindow) this.inWindow.Reset();
					lock (this.outWindow) this.outWindow.Reset();

					if (this.reset != null) this.reset(this, EventArgs.Empty);
				}

				// receive all messages
				foreach (var message in pushResponseContent.ReadMessages())
				{
					this.OnNewMessage(message, ConnectionTransport.HttpPolling);
					messagesProcessed++;
				}

				// The reply's lastMessageNumber is the server's acknowledgement of our messages.
				// If it is missing, the current head is pushed again, and a malformed value makes
				// int.Parse throw and end the loop.
				var lastMessageNumber = this.outWindow.FirstMessageNumber;
				if (string.IsNullOrEmpty(pushResponseContent.ContentTypeParams["lastMessageNumber"]) == false)
					lastMessageNumber = int.Parse(pushResponseContent.ContentTypeParams["lastMessageNumber"], NumberStyles.Integer, CultureInfo.InvariantCulture);

				lock (this.outWindow) this.outWindow.PushHead(lastMessageNumber);
			}
		}
		/// <summary>
		/// Runs the four-step handshake over the given transport queues: ConnectRequest with the id
		/// and both last numbers, ConnectResponse, ConnectReadyAcknowledge sent, and
		/// ConnectReadyAcknowledge received. Each wait races timeoutPromise. On success it records
		/// activity and resends everything the server reports it has not received.
		/// </summary>
		private IEnumerable HandshakeAsync(AsyncQueue<MessageEnvelope> inMessages, AsyncQueue<MessageEnvelope> outMessages, Promise timeoutPromise)
		{
			if (inMessages == null) throw new ArgumentNullException("inMessages");
			if (outMessages == null) throw new ArgumentNullException("outMessages");
			if (timeoutPromise == null) throw new ArgumentNullException("timeoutPromise");

			var connectRequestPayload = new ConnectionEvent(this.connectionId, this.inWindow.LastMessageNumber, this.outWindow.LastMessageNumber);
			var connectRequest        = new MessageEnvelope { Type = MessageType.ConnectRequest, Content = connectRequestPayload };
			if (this.log.IsDebugEnabled)
				this.log.Debug(string.Format("Message channel (id: '{0}') is sending '{1}' handshake request: {2}.", this.connectionId, MessageType.ConnectRequest, connectRequest.Content));

			if (outMessages.TryEnqueue(connectRequest) == false)
				throw new InvalidOperationException(string.Format("Handshake with server failed: Unable to send {0} request.", MessageType.ConnectRequest));

			// wait for connect response
			var connectResponsePromise = inMessages.DequeueAsync();
			// The timeout is checked first, so if both promises have completed by then, the
			// handshake fails with TimeoutException.
			yield return Promise.WhenAny(connectResponsePromise, timeoutPromise);

			if (timeoutPromise.IsCompleted)
				throw new TimeoutException("Handshake with server failed: Operation timeout.");

			var connectResponse = connectResponsePromise.GetResult();
			if (connectResponse == null || connectResponse.Type != MessageType.ConnectResponse)
				throw new InvalidOperationException(string.Format("Handshake with server failed: Invalid first message type {0} while {1} is expected.", connectResponse == null ? "<null>" : connectResponse.Type.ToString(), MessageType.ConnectResponse));

			if (this.log.IsDebugEnabled)
				this.log.Debug(string.Format("Message channel (id: '{0}') is received '{1}' handshake response: {2}.", this.connectionId, MessageType.ConnectResponse, connectResponse.Content));

			// The response must carry a ConnectionEvent with a non-empty id; anything else aborts
			// the handshake.
			var connectResponsePayload    = connectResponse.Content as ConnectionEvent;
			var connectResponseConnectionId = connectResponsePayload != null ? connectResponsePayload.ConnectionId : null;
			if (string.IsNullOrEmpty(connectResponseConnectionId))
				throw new InvalidOperationException(string.Format("Handshake with server failed: Invalid or empty connection id ('{1}') of {0} response.", MessageType.ConnectResponse, connectResponseConnectionId ?? "<null>"));

			// reset channel if app connection id doesn't match
			if (string.Equals(connectResponseConnectionId, this.connectionId, StringComparison.Ordinal) == false)
			{
				if (this.log.IsInfoEnabled)
					this.log.Info(string.Format("Message channel (id: '{0}') has been reset. New connection id: {1}.", this.connectionId, connectResponseConnectionId));
			
				this.connectionId = connectResponseConnectionId;

				lock (this.inWindow) this.inWindow.Reset();
				lock (this.outWindow) this.outWindow.Reset();

				if (this.reset != null) this.reset(this, EventArgs.Empty);
			}

			// send ready acknowledge
			var outReadyAcknowledge = new MessageEnvelope { Type = MessageType.ConnectReadyAcknowledge };
			if (this.log.IsDebugEnabled)
				this.log.Debug(string.Format("Message channel (id: '{0}') is sending '{1}' handshake acknowledge.", this.connectionId, MessageType.ConnectReadyAcknowledge));

			if (outMessages.TryEnqueue(outReadyAcknowledge) == false)
				throw new InvalidOperationException(string.Format("Handshake with server failed: Unable to send {0} acknowledge.", MessageType.ConnectReadyAcknowledge));

			// wait ready response
			var inReadyAcknowledgePromise = inMessages.DequeueAsync();
			yield return Promise.WhenAny(inReadyAcknowledgePromise, timeoutPromise);

			if (timeoutPromise.IsCompleted)
				throw new TimeoutException("Handshake with server failed: Operation timeout.");

			var inReadyAcknowledge = inReadyAcknowledgePromise.GetResult();
			if (inReadyAcknowledge == null || inReadyAcknowledge.Type != MessageType.ConnectReadyAcknowledge)
				throw new InvalidOperationException(string.Format("Handshake with server failed: Invalid first message type {0} while {1} is expected.", inReadyAcknowledge == null ? "<none>" : inReadyAcknowledge.Type.ToString(), MessageType.ConnectReadyAcknowledge));

			if (this.log.IsDebugEnabled)
				this.log.Debug(string.Format("Message channel (id: '{0}') is received '{1}' handshake acknowledge.", this.connectionId, MessageType.ConnectReadyAcknowledge));

			// resend messages
			this.UpdateActivityTime();
			this.ResendMessagesTo(connectResponsePayload.LastReceivedMessageNumber, outMessages);
		}
		/// <summary>
		/// Checks once per coroutine step. It skips when there is no connected WebSocket; otherwise
		/// it disconnects if the last ping, or construction when no ping has arrived, is more than
		/// 30 seconds old.
		/// </summary>
		private IEnumerable PingTimeoutCheckAsync()
		{
			while(IsDisposed == false)
			{
				yield return null;

				var connection = this.webSocketConnection;
				if (connection == null || connection.IsConnected == false) continue;

				if ((DateTime.UtcNow - this.pingReceiveTime) > PingTimeout)
				{
					if (this.log.IsDebugEnabled)
						this.log.Debug(string.Format("Message channel (id: '{1}') dropping WebSocket connection due ping timeout '{0}'.", PingTimeout, this.connectionId));

					connection.Disconnect();
				}
			}
		}

		/// <summary>
		/// Sends all messages newer than <paramref name="lastKnownNumber" /> value. This method locks outWindow while it called.
		/// </summary>
		/// <param name="lastKnownNumber">The last known number.</param>
		private void ResendMessagesTo(int lastKnownNumber, AsyncQueue<MessageEnvelope> outMessages)
		{
			// The whole method holds the outWindow lock, so SendMessage cannot assign numbers
			// while the range is being read.
			if (outMessages == null) throw new ArgumentNullException("outMessages");

			lock (this.outWindow)
			{
				// update remote last known message number
				this.outWindow.PushHead(lastKnownNumber);

				// nothing to resend as remote is on par or ahead
				var resendCount = this.outWindow.LastMessageNumber - lastKnownNumber;
				// Example: LastMessageNumber 10 and lastKnownNumber 7 give resendCount 3, so
				// messages 8, 9 and 10 are queued. A remote at 12 gets nothing.
				if (resendCount <= 0) return;

				if (this.log.IsDebugEnabled && resendCount > 0)
					this.log.Debug(string.Format("Message channel (id: '{0}') is re-sending {1} messages staring from {2} and ending with {3}. Queue: ({4}).", this.connectionId, resendCount, lastKnownNumber, this.outWindow.LastMessageNumber, this.outWindow));

				// re-send messages to sender
				for (var offset = 1; offset <= resendCount; offset++)
				{
					MessageEnvelope resendMessage = null;
					// Numbers missing from the window are skipped rather than ending the loop.
					if (this.outWindow.TryGet(lastKnownNumber + offset, out resendMessage) == false || resendMessage == null) continue;

					outMessages.TryEnqueue(resendMessage);
				}
			}
		}
		/// <summary>
		/// Routes by type. CloseRequest disconnects without counting as activity. PingRequest
		/// counts as activity and goes to OnPing, where a non-PingRequest content becomes null and
		/// throws. Data types are stored in inWindow and all consecutive ready messages are
		/// drained: with 3 delivered and 5 held, an arriving 4 releases 4 and 5. Unknown types are
		/// only logged.
		/// </summary>
		private void OnNewMessage(MessageEnvelope messageEnvelope, ConnectionTransport transport)
		{
			if (messageEnvelope == null) throw new ArgumentNullException("messageEnvelope");
			
			if (this.log.IsDebugEnabled)
				this.log.Debug(string.Format("[RECV] '{0}' {1} message (channel id: '{2}') via {3}. Content: {4}",
				                         messageEnvelope.Content == null ? "<null>" : messageEnvelope.Content.GetType().Name,
				                         messageEnvelope.Type,
				                         this.connectionId,
				                         transport,
				                         messageEnvelope.Content));

			switch(messageEnvelope.Type)
			{
				case MessageType.CloseRequest:
					this.OnClose(messageEnvelope.Content);
					break;
				case MessageType.PingRequest:
					this.UpdateActivityTime();
					this.OnPing(messageEnvelope.Content as PingRequest);
					break;
				case MessageType.Request:
				case MessageType.Response:
				case MessageType.DefaultSubject:
					this.UpdateActivityTime();
					// handle new incoming message
					lock (this.inWindow)
					{
						// try to set message
						this.inWindow.TrySet(messageEnvelope.Number, messageEnvelope);

						// dequeue ordered message and push to output
						while (this.inWindow.TryDequeue(out messageEnvelope))
							this.incomingMessages.TryEnqueue(messageEnvelope);
					}
					break;
				default:
					this.log.Warn(string.Format("Unknown message type '{0}' received from server.", messageEnvelope.Type));
					break;
			}
		}
		
		/// <summary>
		/// Does nothing unless a WebSocket is connected. It refreshes the server clock pair,
		/// answers with a pong carrying our last received number, and then re-queues everything the
		/// server reports as not yet received.
		/// </summary>
		private void OnPing(PingRequest pingRequest)
		{
			if (pingRequest == null) throw new ArgumentNullException("pingRequest");
			
			var webSocketConnection = this.webSocketConnection;
			if (webSocketConnection == null || webSocketConnection.IsConnected == false) return;

			if (this.log.IsDebugEnabled)
				this.log.Debug(string.Format("Ping, remote last received message number: {0}, local last sent message number: {1}, difference: {2}",
				                             pingRequest.LastReceivedMessageNumber,
				                             this.outWindow.LastMessageNumber, this.outWindow.LastMessageNumber - pingRequest.LastReceivedMessageNumber));

			this.serverTime     = pingRequest.ServerTime.ToUniversalTime();
			this.pingReceiveTime = DateTime.UtcNow;

			// send pong response
			var pongResponse = new MessageEnvelope
			{
				Type    = MessageType.PongResponse,
				Content = new PongResponse(this.inWindow.LastMessageNumber)
			};
			webSocketConnection.SendQueue.Enqueue(pongResponse);

			// re-send messages that remote may not received
			this.ResendMessagesTo(pingRequest.LastReceivedMessageNumber, webSocketConnection.SendQueue);
		}
		/// <summary>
		/// Disconnects only the WebSocket; the polling loop is not stopped here.
		/// </summary>
		private void OnClose(object message)
		{
			if (this.log.IsInfoEnabled)
				this.log.Info(string.Format("Message channel (id: '{0}') connection has been closed from server.{2}Message: {1}.", this.connectionId, message ?? "No close message specified.", Environment.NewLine));

			if (this.webSocketConnection != null)
				this.webSocketConnection.Disconnect();
		}

		private void UpdateActivityTime()
		{
			this.lastActivityTime = DateTime.UtcNow;
		}

		#endregion

		#region Memory helpers

		/// <summary>
		/// Streams that cannot seek are dropped, and so are any beyond MAX_BUFFERS. Pooled streams
		/// are emptied first.
		/// </summary>
		private void ReturnBuffer(MemoryStream buffer)
		{
			if (buffer == null || buffer.CanSeek == false) return;

			lock (this.buffers)
			{
				if (this.buffers.Count >= MAX_BUFFERS) return;
				buffer.SetLength(0);
				this.buffers.Enqueue(buffer);
			}
		}
		/// <summary>
		/// Uses a pooled stream when one is available. A stream that cannot seek or still holds
		/// data is replaced with a fresh one, so callers always get an empty stream.
		/// </summary>
		private MemoryStream TakeBuffer()
		{
			MemoryStream buffer;
			lock (this.buffers)
				buffer = (this.buffers.Count > 0 ? this.buffers.Dequeue() : null) ?? new MemoryStream();

			if (buffer.CanSeek == false || buffer.Length > 0)
				buffer = new MemoryStream();

			return buffer;
		}

		#endregion

		#region Close/Dispose methods

		public Promise CloseAsync()
		{
			return new Coroutine(this.CloseCoroutine());
		}
		/// <summary>
		/// With a WebSocket present, waits step by step for the incoming queue to empty, or for the
		/// 5 second timeout, before disposing. Without a WebSocket it disposes immediately.
		/// </summary>
		private IEnumerable CloseCoroutine()
		{
			if (this.log.IsDebugEnabled)
				this.log.Debug(string.Format("Message channel (id: '{0}') connection is shutting down by user request.", this.connectionId));

			// create timeout and wait for empty queue of incoming messages
			var timeout = Promise.Delayed(CloseTimeout);
			while (this.webSocketConnection != null && this.IsEmpty == false)
			{
				if (timeout.IsCompleted)
				{
					if (this.log.IsWarnEnabled)
						this.log.Warn(string.Format("Message channel (id: '{0}') is force closing connection due graceful period timeout.", this.connectionId));
					break;
				}
				yield return null;
			}

			this.Dispose();
		}

		/// <summary>
		/// The parameter shadows the field: true means an explicit Dispose call, which suppresses
		/// finalization. CompareExchange lets only the first caller run the body. The polling loop
		/// ends at its next IsDisposed check.
		/// </summary>
		private void Dispose(bool disposed)
		{
			if (disposed) GC.SuppressFinalize(this);

			// set or return disposed value if it set by another thread
			if (Interlocked.CompareExchange(ref this.disposed, 1, 0) != 0)
				return;

			this.pingCheckCoroutine.TrySetCompleted();
			this.inWindow.Reset();
			this.outWindow.Reset();

			if (this.log.IsDebugEnabled)
				this.log.Debug(string.Format("Message channel (id: '{0}') has been disposed.", this.connectionId));

			// kill transports
			if (this.webSocketConnection != null)
				this.webSocketConnection.Disconnect();

			// close queue with disposed exception if the queue is not disposed yet
			try { throw new ObjectDisposedException(this.GetType().Name); }
			catch (ObjectDisposedException disposedException) { this.incomingMessages.Close(disposedException); }
		}
		public void Dispose()
		{
			this.Dispose(true);
		}

		#endregion

		/// <summary>
		/// Synchronized accessors lock on the instance. The event is raised when the server
		/// supplies a different connection id.
		/// </summary>
		public event EventHandler Reset
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { reset += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { reset -= value; }
		}

		/// <summary>
		/// Wraps a BestHTTP WebSocket for one connection. Binary frames are gzip-compressed MsgPack
		/// and text frames are JSON, and both are decoded into ReceiveQueue. A send coroutine
		/// drains SendQueue once the socket opens. Disconnect tears everything down exactly once
		/// and detaches from the owner.
		/// </summary>
		public sealed class WebSocketConnection
		{
			#region Constants

			/// <summary>
			/// connectionState starts at its default of 0, which is STATE_CONNECTED, so IsConnected
			/// is true even before the socket opens.
			/// </summary>
			private const int STATE_CONNECTED     = 0;
			private const int STATE_DISCONNECTED  = 1;

			#endregion

			private readonly WebSocket                     webSocket;
			private readonly MessageChannel                owner;

			private          volatile int                  connectionState;
			private readonly Promise                       sendTask;
			private readonly Promise                       openPromise;

			/// <summary>
			/// The last socket or send error. Disconnect passes it, or null, to both queues' Close.
			/// </summary>
			private          Exception                     error;
			private readonly ILog                          log;

			public WebSocketConnection(MessageChannel owner, WebSocket webSocket)
			{
				if (owner == null) throw new ArgumentNullException("owner");
				if (webSocket == null) throw new ArgumentNullException("webSocket");

				this.owner      = owner;
				this.log        = UnityLogManager.Default.GetLogger(this.GetType());
				this.webSocket  = webSocket;
				this.SendQueue    = new AsyncQueue<MessageEnvelope>();
				this.ReceiveQueue = new AsyncQueue<MessageEnvelope>();

				this.sendTask = new Coroutine<object>(this.SendMessagesAsync());
				this.openPromise = new Promise();

				webSocket.OnError += this.OnWebSocketOnError;
				webSocket.OnOpen  += this.OnWebSocketOnOpen;
				webSocket.OnClosed  += this.OnWebSocketOnClosed;
				webSocket.OnMessage += this.OnWebSocketTextMessage;
				webSocket.OnBinary  += this.OnWebSocketBinaryMessage;
			}

			public bool IsConnected { get { return this.connectionState == STATE_CONNECTED; } }
			public bool HasErrors { get { return this.sendTask.HasErrors || this.error != null; } }
			public Uri Url { get { return this.webSocket.InternalRequest.Uri; } }
			/// <summary>
			/// host:port/path plus '#' and the owner's current id, used only in log text.
			/// </summary>
			private string ConnectionId { get { return Url.GetComponents((UriComponents.HostAndPort | UriComponents.Path), UriFormat.Unescaped) + "#" + this.owner.connectionId; } }

			public AsyncQueue<MessageEnvelope> SendQueue { get; private set; }
			public AsyncQueue<MessageEnvelope> ReceiveQueue  { get; private set; }

			/// <summary>
			/// Decoding failures are logged and the frame is dropped.
			/// </summary>
			private void OnWebSocketTextMessage(WebSocket webSocket, string text)
			{
				try
				{
					var message = GameDevWare.Serialization.Json.Deserialize<MessageEnvelope>(text);
					this.ReceiveQueue.TryEnqueue(message);
				}
				catch (Exception base64Error)
				{
					if (this.log.IsErrorEnabled)
						this.log.Error("Failed to read WebSocket message.", base64Error);
				}
			}
			/// <summary>
			/// The frame is copied into a pooled stream, then gunzipped and MsgPack-decoded.
			/// Because the GZipStream does not leave its inner stream open, disposing it disposes
			/// the buffer; a disposed MemoryStream reports CanSeek false, so ReturnBuffer does not
			/// pool it.
			/// </summary>
			private void OnWebSocketBinaryMessage(WebSocket webSocket, byte[] data)
			{
				try
				{
					MessageEnvelope message = null;

					var stream = this.owner.TakeBuffer();
					stream.SetLength(0);
					stream.Write(data, 0, data.Length);
					stream.Position = 0;
					using (var msgPackStream = new GZipStream(stream, CompressionMode.Decompress, false))
						message = GameDevWare.Serialization.MsgPack.Deserialize<MessageEnvelope>(msgPackStream);
					this.owner.ReturnBuffer(stream);

					if (message == null) return;

					this.ReceiveQueue.TryEnqueue(message);
				}
				catch (Exception base64Error)
				{
					if (this.log.IsErrorEnabled)
						this.log.Error("Failed to read WebSocket message.", base64Error);
				}
			}
			/// <summary>
			/// The error is stored before Disconnect so both queues close with it.
			/// </summary>
			private void OnWebSocketOnError(WebSocket sender, Exception error)
			{
				if (this.log.IsErrorEnabled)
					this.log.Error(error ?? new InvalidOperationException("Unknown error occurred."));
				this.error = error;

				this.Disconnect();
			}
			private void OnWebSocketOnOpen(WebSocket sender)
			{
				if (this.log.IsDebugEnabled)
					this.log.Debug(string.Format("A new WebSocket connection to '{0}' was opened.", this.ConnectionId));

				// Releases SendMessagesAsync, which waits on this promise before sending.
				this.openPromise.TrySetCompleted();
			}
			private void OnWebSocketOnClosed(WebSocket sender, UInt16 code, string message)
			{
				if (this.log.IsDebugEnabled)
					this.log.Debug(string.Format("WebSocket connection to '{0}' has been closed connection. Reason: [{2}] '{1}'.", this.ConnectionId, message, code));

				this.Disconnect();
			}

			/// <summary>
			/// After open (or after Disconnect, which also completes openPromise), sends until a
			/// CloseRequest has gone out, the state is disconnected or the socket closes. Each
			/// message is MsgPack-serialized through gzip into a pooled buffer that stays open for
			/// ToArray. Send failures are recorded and logged, but the loop continues. Leaving the
			/// loop disconnects.
			/// </summary>
			private IEnumerable SendMessagesAsync()
			{
				yield return this.openPromise;

				MessageEnvelope message = null;
				while((message == null || message.Type != MessageType.CloseRequest) &&
				      this.IsConnected &&
				      this.webSocket.IsOpen)
				{
					var dequeueMessageAsync = this.SendQueue.DequeueAsync();
					yield return dequeueMessageAsync;

					message = dequeueMessageAsync.GetResult();

					// serialize message
					var buffer = this.owner.TakeBuffer();
					buffer.SetLength(0);

					using(var compressionStream = new GZipStream(buffer, CompressionMode.Compress, true))
						MsgPack.Serialize(message, compressionStream);
					buffer.Position = 0;

					var messageBytes = buffer.ToArray();
					this.owner.ReturnBuffer(buffer);

					if (this.log.IsDebugEnabled)
						this.log.Debug(string.Format("[SEND] '{0}' {1}({2} bytes) message from '{3}' via {4}.",
						                             message.Content == null ? "<null>" : message.Content.GetType().Name,
						                             message.Type,
						                             messageBytes.Length,
						                             this.ConnectionId,
						                             "WebSocket"));

					try
					{
						// send message via web socket
						this.webSocket.Send(messageBytes, 0, (ulong)messageBytes.Length);
					}
					catch (Exception sendError)
					{
						if (this.log.IsWarnEnabled)
							this.log.Warn(string.Format("Failed to send '{0}' {1} message from '{2}' via {3}.",
							                            message.Content == null ? "<null>" : message.Content.GetType().Name,
							                            message.Type,
							                            this.ConnectionId,
							                            "WebSocket"), sendError);

						this.error = sendError;
					}
				}

				this.Disconnect();
			}

			/// <summary>
			/// Exchange makes only the first call act. Completing openPromise releases a sender
			/// still waiting for open. Both queues are then closed with the recorded error and the
			/// socket is closed. The owner's reference is cleared only if it still points to this
			/// connection, so a newer connection is kept.
			/// </summary>
			public void Disconnect()
			{
				if (Interlocked.Exchange(ref this.connectionState, STATE_DISCONNECTED) == STATE_DISCONNECTED) return;

				if (this.log.IsDebugEnabled)
					this.log.Debug(string.Format("Disconnecting from '{0}'. Error: {1}", this.Url, this.error == null ? "<no error>." : this.error.Message));

				this.openPromise.TrySetCompleted();
				this.SendQueue.Close(this.error);
				this.ReceiveQueue.Close(this.error);
				this.webSocket.Close();

				Interlocked.CompareExchange(ref this.owner.webSocketConnection, null, this);
			}
		}
	}
}
