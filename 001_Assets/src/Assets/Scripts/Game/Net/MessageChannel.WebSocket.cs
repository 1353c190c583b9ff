/*
 * Runs the WebSocket side of the message channel as a coroutine. It opens the socket, completes a
 * handshake bounded by a timeout, then passes received messages to OnNewMessage until the channel
 * is disposed or receiving fails. However it ends, the finally block disconnects the socket. The
 * outcome is reported by throwing: a ConnectionClosedException when the server asked to close, or
 * an error wrapping the handshake or receive failure.
 */
using System;
using System.Collections;
using Assets.Plugins.Async;
using BestHTTP.WebSocket;
using Evrino.MadDogs.Server.Api.Channels;

namespace Assets.Scripts.Game.Net
{
	public sealed partial class MessageChannel
	{
		private IEnumerable WebSocketConnectAsync(Uri connectionAddress, TimeSpan timeout)
		{
			if (connectionAddress == null) throw new ArgumentNullException("connectionAddress");

			var webSocket  = new WebSocket(connectionAddress);
			var connection = new WebSocketConnection(this, webSocket);

			// The live connection is stored in a channel field before opening, and the ping
			// receive time restarts from the moment of connecting.
			this.webSocketConnection = connection;
			this.pingReceiveTime     = DateTime.UtcNow;

			var closedByServer = false;
			var receiveError   = (Exception)null;
			try
			{
				if (this.log.IsDebugEnabled)
					this.log.Debug(string.Format("Message channel (id: '{0}') is connecting to '{1}' via WebSocket.", this.connectionId, connectionAddress));

				webSocket.Open();

				// The handshake runs over the connection's own receive and send queues, and a
				// delayed promise built from the timeout bounds how long it may take.
				var handshake = new Coroutine(this.HandshakeAsync(connection.ReceiveQueue, connection.SendQueue, Promise.Delayed(timeout)));
				yield return handshake;

				if (handshake.HasErrors)
				{
					connection.Disconnect();
					throw new InvalidOperationException(string.Format("WebSocket connection to '{0}' failed during handshake. More detailed information in inner exception.", connectionAddress), handshake.Error.Unwrap());
				}

				while (this.IsDisposed == false)
				{
					var receiveAsync = connection.ReceiveQueue.DequeueAsync();
					yield return receiveAsync;

					if (receiveAsync.HasErrors)
					{
						receiveError = receiveAsync.Error;
						break;
					}

					var message = receiveAsync.GetResult();
					// A close request is still forwarded to OnNewMessage; the flag only makes the
					// method end with ConnectionClosedException once the loop stops.
					if (message.Type == MessageType.CloseRequest)
						closedByServer = true;

					this.OnNewMessage(message, ConnectionTransport.WebSockets);
				}

				if (closedByServer)
					throw new ConnectionClosedException();
				if (connection.HasErrors)
					throw new InvalidOperationException(string.Format("WebSocket connection to '{0}' failed due connection error. More detailed information in inner exception.", connectionAddress), receiveError);
			}
			finally
			{
				connection.Disconnect();
			}
		}
	}
}
