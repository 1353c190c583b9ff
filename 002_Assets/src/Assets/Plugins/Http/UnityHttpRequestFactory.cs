/*
 * Turns Get and Post calls into UnityEngine.WWW requests, each watched by its own
 * UnityHttpRequestObject component added to the shared global game object. CreateRequest checks
 * the arguments, copies the headers into a dictionary, builds the WWW for the method and hands it,
 * with Timeout, to the component. The component's promise is what the caller gets back. Components
 * are kept in a set so Abort can destroy them, and each component's OnDestroy then fails any
 * promise that is still pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Plugins.Async;
using Evrino.MadDogs;
using UnityEngine;

namespace Assets.Plugins.Http
{
	public class UnityHttpRequestFactory : HttpClient.IHttpRequestFactory
	{
		/// <summary>
		/// Holds every component this factory has created; Abort destroys each one in it.
		/// </summary>
		private readonly HashSet<UnityHttpRequestObject> requests;

		public UnityHttpRequestFactory()
		{
			this.requests = new HashSet<UnityHttpRequestObject>();
		}

		Promise<HttpResponse> HttpClient.IHttpRequestFactory.Get(Uri address, System.Collections.Specialized.NameValueCollection headers, HttpRequestOptions options)
		{
			return CreateRequest(address, "GET", null, headers, options);
		}

		Promise<HttpResponse> HttpClient.IHttpRequestFactory.Post(Uri address, Stream content, System.Collections.Specialized.NameValueCollection headers, HttpRequestOptions options)
		{
			return this.CreateRequest(address, "POST", content, headers, options);
		}

		void HttpClient.IHttpRequestFactory.Abort()
		{
			foreach (var request in this.requests)
			{
				UnityEngine.Object.Destroy(request);
			}
		}

		/// <summary>
		/// Stays TimeSpan.Zero unless set, and a zero or negative value means the request component
		/// never times out.
		/// </summary>
		public TimeSpan Timeout { get; set; }

		private GameObject GlobalObject { get { return Async.UnitySynchronizationContext.GetGlobalObject(); } }

		private Promise<HttpResponse> CreateRequest(Uri address, string method, Stream content, System.Collections.Specialized.NameValueCollection headers, HttpRequestOptions options)
		{
			if (address == null) throw new ArgumentNullException("address");
			if (method == null) throw new ArgumentNullException("method");

			var requestUrl = address.AbsoluteUri;
			this.Log.Debug(string.Format("Starting a new '{0}' request to '{1}'", method, requestUrl));

			UnityEngine.WWW wwwObject = null;
			// A null header collection still yields an empty dictionary, so the branches below can
			// write into it.
			var headersHash = this.ConvertHeadersToHashtable(headers) ?? new Dictionary<string, string>();

			if (string.Equals("POST", method, StringComparison.OrdinalIgnoreCase))
			{
				var contentBytes = this.ConvertStreamToBytes(content);
				// Set from the byte array actually sent, replacing any value the caller supplied;
				// e.g. a 120-byte body gives "120".
				headersHash["Content-Length"] = contentBytes.Length.ToString();
				wwwObject = new UnityEngine.WWW(requestUrl, contentBytes, headersHash);
			}
			else if (string.Equals("GET", method, StringComparison.OrdinalIgnoreCase))
			{
				// A GET sends no body, so body headers copied from the caller are dropped.
				headersHash.Remove("Content-Type");
				headersHash.Remove("Content-Length");
				if (content != null) this.Log.WarnFormat("Request content was ignored during GET request to {0}. This is UnityEngine.WWW limitation.", requestUrl);

				wwwObject = new UnityEngine.WWW(requestUrl, null, headersHash);
			}
			else throw new NotSupportedException(string.Format("HTTP method '{0}' is not supported", method));

			// The component is attached before BeginRequest gives it a WWW; until then its Update
			// finds no WWW and does nothing.
			var requestObject = GlobalObject.AddComponent<UnityHttpRequestObject>();
			this.requests.Add(requestObject);
			return requestObject.BeginRequest(wwwObject, method, this.Timeout);
		}

		private Dictionary<string, string> ConvertHeadersToHashtable(System.Collections.Specialized.NameValueCollection headers)
		{
			if (headers == null) return null;

			var headersHash = new Dictionary<string, string>();
			foreach (var key in headers.AllKeys)
			{
				// The indexer joins multiple values of one key with commas, so each key maps to a
				// single string.
				headersHash.Add(key, headers[key]);
			}
			return headersHash;
		}

		private byte[] ConvertStreamToBytes(Stream content)
		{
			var contentBytes = (byte[])null;
			// A null or zero-length stream becomes a one-element zero byte array, which makes
			// Content-Length "1".
			if (content == null || content.Length == 0)
			{
				contentBytes = new byte[1];
			}
			else
			{
				// Only the bytes from the current position onward are taken, and the stream is
				// disposed after a single Read.
				contentBytes = new byte[content.Length - content.Position];
				using (content) content.Read(contentBytes, 0, contentBytes.Length);
			}
			return contentBytes;
		}

		private ILog Log = Assets.Plugins.Logs.UnityLogManager.Default.GetLogger(typeof(HttpClient));
	}
}
