/*
 * Sends GET and POST requests through System.Net HttpWebRequest and reports each result through a
 * promise. CreateRequest builds and records the request, maps the caller's headers onto typed
 * properties or the header collection, and writes any body synchronously. It then either starts
 * the request at once, when AllowParallelRequests is set, or puts it in a queue. Queued requests
 * run one at a time: currentRequest marks the one in flight, and EndGetResponse clears it and
 * starts the next. The request set, the queue and currentRequest are shared with the asynchronous
 * callbacks and are only touched under syncLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Assets.Plugins.Async;
using Evrino.MadDogs;

namespace Assets.Plugins.Http
{
	public class WebRequestFactory : HttpClient.IHttpRequestFactory
	{
		/// <summary>
		/// Milliseconds, so the timeout is ten seconds unless Timeout is changed.
		/// </summary>
		private const int DefaultHttpRequestTimeout = 10000;

		private readonly Queue<Promise<HttpResponse>> requestQueue;
		private readonly HashSet<WebRequest> requests;
		private readonly object syncLock;
		/// <summary>
		/// Promise of the queued request now running; null when the queue may start another.
		/// </summary>
		private Promise<HttpResponse> currentRequest;

		public WebRequestFactory()
		{
			this.Timeout = TimeSpan.FromMilliseconds(DefaultHttpRequestTimeout);
			this.requests = new HashSet<WebRequest>();
			this.requestQueue = new Queue<Promise<HttpResponse>>();
			this.syncLock = new object();
		}

		Promise<HttpResponse> HttpClient.IHttpRequestFactory.Get(Uri address, System.Collections.Specialized.NameValueCollection headers, HttpRequestOptions options)
		{
			return CreateRequest(address, "GET", null, headers, options);
		}

		Promise<HttpResponse> HttpClient.IHttpRequestFactory.Post(Uri address, Stream content, System.Collections.Specialized.NameValueCollection headers, HttpRequestOptions options)
		{
			return CreateRequest(address, "POST", content, headers, options);
		}

		void HttpClient.IHttpRequestFactory.Abort()
		{
			WebRequest[] requestsToAbort;
			lock (this.syncLock)
			{
				// The set is copied and cleared under the lock, and the requests are aborted
				// outside it, so the lock is not held while each Abort runs.
				requestsToAbort = new WebRequest[this.requests.Count];
				this.requests.CopyTo(requestsToAbort);
				this.requests.Clear();
			}

			foreach (var webRequest in requestsToAbort)
			{
				// Aborting makes the pending callback's EndGetResponse throw, and the callback's
				// catch blocks fail the promise.
				try { webRequest.Abort(); }
				catch (System.Threading.ThreadAbortException) { throw; }
				catch (OutOfMemoryException) { throw; }
				catch {
					// We don't care of any other errors
				}
				this.Log.Warn(string.Format("Request to {1} '{0}' is aborted", webRequest.RequestUri, webRequest.Method));
			}
		}

		public TimeSpan Timeout { get; set; }

		private Promise<HttpResponse> CreateRequest(Uri address, string method, Stream content, System.Collections.Specialized.NameValueCollection headers, HttpRequestOptions options)
		{
			if (address == null) throw new ArgumentNullException("address");
			if (method == null) throw new ArgumentNullException("method");

			var webRequest = (HttpWebRequest)WebRequest.Create(address);
			lock (this.syncLock)
			{
				this.requests.Add(webRequest);
			}

			// A zero or negative Timeout leaves HttpWebRequest's own default timeout in place.
			if (this.Timeout > TimeSpan.Zero) webRequest.Timeout = (int)this.Timeout.TotalMilliseconds;
			webRequest.Method = method;

			if (headers != null)
			{
				// Decompression and keep-alive are turned off only when headers are given; with
				// null headers the request keeps its defaults.
				webRequest.AutomaticDecompression = DecompressionMethods.None;
				webRequest.KeepAlive = false;

				foreach (var headerName in headers.AllKeys)
				{
					var headerValue = headers[headerName];
					// Entries with an empty name or an empty value are skipped rather than sent.
					if (string.IsNullOrEmpty(headerName) || string.IsNullOrEmpty(headerValue)) continue;

					// Restricted headers must be set through their typed HttpWebRequest
					// properties; any other name is added to Headers as it is.
					if (string.Equals("Accept", headerName, StringComparison.OrdinalIgnoreCase)) webRequest.Accept = headerValue;
					else if (string.Equals("Connection", headerName, StringComparison.OrdinalIgnoreCase)) webRequest.Connection = headerValue;
					else if (string.Equals("Content-Type", headerName, StringComparison.OrdinalIgnoreCase)) webRequest.ContentType = headerValue;
					else if (string.Equals("Content-Length", headerName, StringComparison.OrdinalIgnoreCase)) webRequest.ContentLength = int.Parse(headerValue);
					else if (string.Equals("Expect", headerName, StringComparison.OrdinalIgnoreCase)) webRequest.Expect = headerValue;
					else if (string.Equals("Referer", headerName, StringComparison.OrdinalIgnoreCase)) webRequest.Referer = headerValue;
					else if (string.Equals("Transfer-Encoding", headerName, StringComparison.OrdinalIgnoreCase)) webRequest.TransferEncoding = headerValue;
					else if (string.Equals("User-Agent", headerName, StringComparison.OrdinalIgnoreCase)) webRequest.UserAgent = headerValue;
					else webRequest.Headers.Add(headerName, headerValue);
				}
			}

			// The body is copied synchronously in 8192-byte chunks before the response is
			// requested, and the source stream is disposed afterwards; a null or empty stream
			// sends no body.
			if (content != null && content.Length != 0)
			{
				using (content)
				using (var requestStream = webRequest.GetRequestStream())
				{
					var buffer = new byte[8192];
					int bytesRead = 0;
					while ((bytesRead = content.Read(buffer, 0, buffer.Length)) > 0)
					{
						requestStream.Write(buffer, 0, bytesRead);
					}
				}
			}

			this.Log.Debug(string.Format("Starting a new request to {0} '{1}'", method, address));

			// The WebRequest travels as the promise state, which is how the callback and
			// EndGetResponse get back to it.
			var promise = new Promise<HttpResponse>(null, null, webRequest);
			if ((options & HttpRequestOptions.AllowParallelRequests) == HttpRequestOptions.AllowParallelRequests)
				this.StartGetResponse(promise);
			else this.EnqueueRequest(promise);

			return promise;
		}

		private void EnqueueRequest(Promise<HttpResponse> promise)
		{
			lock (this.syncLock)
			{
				this.requestQueue.Enqueue(promise);
			}
			this.BeginNextRequest(false);
		}

		private void BeginNextRequest(bool force)
		{
			lock (this.syncLock)
			{
				// With force set to true, the in-flight marker is dropped, so the next queued
				// request starts even if one is still running.
				if (force) this.currentRequest = null;
				// Nothing starts while the queue is empty or while a queued request is still
				// running.
				if (this.requestQueue.Count == 0 || this.currentRequest != null) return;

				var request = this.requestQueue.Dequeue();
				this.currentRequest = request;
				this.StartGetResponse(request);
			}
		}

		private void StartGetResponse(Promise<HttpResponse> promise)
		{
			try
			{
				((WebRequest)promise.PromiseState).BeginGetResponse(
					ar =>
					{
						// The promise is passed as the async state, so a single callback serves
						// every request.
						var requestPromise = (Promise<HttpResponse>)ar.AsyncState;
						var webRequest = (WebRequest)requestPromise.PromiseState;
						WebException error = null;
						try
						{
							var response = new HttpResponse((HttpWebResponse)webRequest.EndGetResponse(ar));
							this.Log.Debug(string.Format("Request to [{1}]'{0}' is completed successfully.", webRequest.RequestUri, webRequest.Method));
							response.DecompressResponseIfNeeded();
							requestPromise.SetResult(response);
						}
						catch (WebException ex)
						{
							error = ex;
						}
						catch (System.Net.Sockets.SocketException ex)
						{
							// Socket failures are reported as NameResolutionFailure and other
							// non-web failures as ReceiveFailure; a thrown WebException is passed
							// through unchanged.
							error = new WebException("An socked exception occurred while trying to make HTTP request.", ex, WebExceptionStatus.NameResolutionFailure, null);
						}
						catch (Exception ex)
						{
							error = new WebException("An unknown error occurred while performing HTTP request.", ex, WebExceptionStatus.ReceiveFailure, null);
						}
						finally
						{
							if (error != null)
							{
								this.Log.Warn(string.Format("Request to [{1}]'{0}' is completed with error:{2}{3}.", webRequest.RequestUri, webRequest.Method, Environment.NewLine, error.Message));
								requestPromise.TrySetFailed(error);
							}
							// Runs after success or failure, so the next queued request always
							// gets its turn.
							this.EndGetResponse(requestPromise);
						}
					}, promise);
			}
			catch (Exception ex)
			{
				// If BeginGetResponse itself throws, the promise fails at once and the queue moves
				// on.
				promise.SetFailed(ex);
				this.EndGetResponse(promise);
			}
		}

		private void EndGetResponse(Promise<HttpResponse> promise)
		{
			lock (this.syncLock)
			{
				// Parallel requests never become currentRequest, so finishing one leaves the
				// running queued request in place.
				if (object.ReferenceEquals(this.currentRequest, promise)) this.currentRequest = null;
				this.requests.Remove((WebRequest)promise.PromiseState);
			}
			this.BeginNextRequest(false);
		}

		private ILog Log = Assets.Plugins.Logs.UnityLogManager.Default.GetLogger(typeof(HttpClient));
	}
}
