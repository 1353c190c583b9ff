/*
 * Tracks one WWW request per component and settles its promise from Unity's frame loop.
 * BeginRequest stores the WWW, the method, the deadline and a new promise, and the caller gets
 * that promise back. Update then checks every frame whether the download is done or the deadline
 * has passed; either outcome settles the promise and destroys the component. OnDestroy disposes
 * the WWW and fails the promise as aborted if nothing settled it first, so destroying the
 * component from outside cancels the request.
 */
using System;
using System.Collections;
using System.Net;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using UnityEngine;

namespace Assets.Plugins.Http
{
	public sealed class UnityHttpRequestObject : MonoBehaviour
	{
		public String Method { get; private set; }
		public Uri RequestUri { get; private set; }

		private Promise<HttpResponse> responsePromise;
		private UnityEngine.WWW wwwObject;
		/// <summary>
		/// UTC deadline; it is DateTime.MaxValue when no positive timeout was given, so the timeout
		/// check never fires.
		/// </summary>
		private DateTime timeoutTime;

		private IEnumerable Start()
		{
			yield return wwwObject;
		}

		private void Update()
		{
			var isTimedOut = this.wwwObject != null
			                 && !this.wwwObject.isDone
			                 && !this.responsePromise.IsCompleted
			                 && DateTime.UtcNow > this.timeoutTime;

			var isCompleted = this.wwwObject != null
			                  && this.wwwObject.isDone
			                  && !this.responsePromise.IsCompleted;

			// Completion wins over timeout in the same frame, so a finished WWW is never reported
			// as timed out.
			if (isCompleted == false && isTimedOut)
			{
				var error = new WebException("Request timeout.", new TimeoutException(), WebExceptionStatus.Timeout, null);
				Log.Warn(String.Format("Request to [{1}]'{0}' is completed with error:{2}{3}.", this.RequestUri, this.Method, Environment.NewLine, error.Message));
				this.responsePromise.TrySetFailed(error);

				Destroy(this);
			}
			else if (isCompleted)
			{
				try
				{
					// The response is built and decompressed even when WWW reports an error; any
					// exception thrown here goes to the catch below.
					var response = new HttpResponse(this.wwwObject, this.Method);
					response.DecompressResponseIfNeeded();

					if (!String.IsNullOrEmpty(this.wwwObject.error))
					{
						Log.Warn(String.Format("Request to [{1}]'{0}' is completed with error:{2}{3}.", this.RequestUri, this.Method, Environment.NewLine, this.wwwObject.error));
						this.responsePromise.TrySetFailed(new WebException(this.wwwObject.error, null, WebExceptionStatus.ReceiveFailure, null));
					}
					else
					{
						Log.Debug(String.Format("Request to [{1}]'{0}' is completed successfully. Response type: {2}, length: {3}.", this.RequestUri, this.Method, response.ContentType, response.ContentLength));
						this.responsePromise.TrySetResult(response);
					}
				}
				catch (Exception ex)
				{
					// A WebException is passed through as it is; anything else is wrapped as a
					// ReceiveFailure with the original as the inner exception.
					var webException = (ex as WebException) ?? new WebException("An error occurred while performing HTTP request.", ex, WebExceptionStatus.ReceiveFailure, null);
					Log.Warn(String.Format("Request to [{1}]'{0}' is completed with error:{2}{3}.", this.RequestUri, this.Method, Environment.NewLine, ex));
					this.responsePromise.TrySetFailed(webException);
				}
				finally
				{
					// Runs on success and on failure alike, so every finished request removes its
					// component.
					Destroy(this);
				}
			}
		}

		private void OnDestroy()
		{
			if (this.wwwObject != null && this.responsePromise != null)
			{
				using (this.wwwObject)
				{
					// The WWW is disposed whether or not the promise was already settled.
					if (this.responsePromise.IsCompleted == false)
						this.responsePromise.SetFailed(new WebException("Request was aborted.", null, WebExceptionStatus.RequestCanceled, null));
				}

			}

			// Reset so a destroyed component holds no references to the request or the promise.
			this.wwwObject = null;
			this.Method = null;
			this.RequestUri = null;
			this.responsePromise = null;
		}

		public Promise<HttpResponse> BeginRequest(UnityEngine.WWW wwwObject, string method, TimeSpan timeout)
		{
			if (wwwObject == null) throw new ArgumentNullException("wwwObject");

			this.wwwObject = wwwObject;
			this.timeoutTime = timeout > TimeSpan.Zero ? DateTime.UtcNow + timeout : DateTime.MaxValue;
			this.RequestUri = new Uri(this.wwwObject.url);
			this.Method = method;
			this.responsePromise = new Promise<HttpResponse>();

			return this.responsePromise;
		}

		private ILog Log = Assets.Plugins.Logs.UnityLogManager.Default.GetLogger(typeof(HttpClient));
	}
}
