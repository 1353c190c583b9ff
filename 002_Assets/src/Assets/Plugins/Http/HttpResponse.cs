/*
 * Gives responses from either HttpWebResponse or Unity's WWW the same read-only set of metadata
 * properties and a body stream. Each constructor fills every property and keeps the source object
 * so Dispose can release it. DecompressResponseIfNeeded may replace the body with a decompressed
 * in-memory copy. GetResponseStream returns that copy when there is one and the raw stream
 * otherwise, so decompression has to happen before the body is read.
 */
using System;
using System.IO;
using System.Net;
using System.IO.Compression;
using UnityEngine;

namespace Assets.Plugins.Http
{
    public sealed class HttpResponse : IDisposable 
    {
		private readonly Stream responseStream;
		/// <summary>
		/// Null until DecompressResponseIfNeeded builds a decompressed copy. Once set, it takes the
		/// place of responseStream in GetResponseStream and Dispose.
		/// </summary>
		private Stream decompressedResponseStream = null;
		private readonly IDisposable response;

		public HttpResponse(HttpWebResponse httpWebResponse)
		{
		    if (httpWebResponse == null) throw new ArgumentNullException("httpWebResponse");

            this.CharacterSet       = httpWebResponse.CharacterSet;
            this.ContentEncoding    = httpWebResponse.ContentEncoding;
            this.ContentLength      = httpWebResponse.ContentLength;
            this.ContentType        = httpWebResponse.ContentType;
            this.Cookies            = httpWebResponse.Cookies;
            this.Headers            = httpWebResponse.Headers;
            this.Method             = httpWebResponse.Method;
            this.ProtocolVersion    = httpWebResponse.ProtocolVersion;
            this.ResponseUri        = httpWebResponse.ResponseUri;
            this.Server             = httpWebResponse.Server;
            this.StatusCode         = httpWebResponse.StatusCode;
            this.StatusDescription  = httpWebResponse.StatusDescription;
            // The body stream is taken only once, here. The metadata is copied into this object's
            // own properties.
            this.responseStream     = httpWebResponse.GetResponseStream();
            this.response           = httpWebResponse;
		}

        public HttpResponse(WWW www, string method)
        {
            if (www == null) throw new ArgumentNullException("www");
            if (method == null) throw new ArgumentNullException("method");

            this.ResponseUri = new Uri(www.url);
            this.Headers = new WebHeaderCollection();

            foreach (System.Collections.Generic.KeyValuePair<string, string> header in www.responseHeaders)
            {
                Headers.Add(header.Key, header.Value);
            }

            this.CharacterSet       = "utf-8";
            this.ContentEncoding    = this.Headers[HttpRequestHeader.ContentEncoding];

            this.ContentType        = (this.Headers[HttpRequestHeader.ContentType]) ?? "application/octet-stream";


            if (this.Headers[HttpRequestHeader.Cookie] != null)
            {
                CookieContainer container = new CookieContainer();
                container.SetCookies(this.ResponseUri, this.Headers[HttpRequestHeader.Cookie]);
                this.Cookies = container.GetCookies(this.ResponseUri);
            }
            else
            {
                this.Cookies = new CookieCollection();
            }

            this.Method             = method;

            this.ProtocolVersion    = new Version(1, 1);
            this.Server             = this.Headers["Server"];

            // Success means the request finished with no error text. In that case the body is
            // wrapped read-only with a publicly visible buffer, which lets HttpClient call
            // GetBuffer on it. Any other outcome reports status 500 with an empty body, whatever
            // the actual failure was.
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                this.responseStream             = new MemoryStream(www.bytes, 0, www.bytes.Length, false, true);
                this.StatusCode                 = HttpStatusCode.OK;
                this.StatusDescription          = "OK";
                this.ContentLength              = www.bytes.Length;
            }
            else
            {
                this.responseStream             = Stream.Null;
                this.ContentLength              = 0;
                this.StatusCode                 = HttpStatusCode.InternalServerError;
                this.StatusDescription          = "Internal Server Error";
                
            }

            this.response                       = www;
        }


        public string CharacterSet { get; private set; }
        public string ContentEncoding { get; private set; }
        public long ContentLength { get; private set; }
        public string ContentType { get; private set; }
        public CookieCollection Cookies { get; private set; }
        public WebHeaderCollection Headers { get; private set; }
        public string Method { get; private set; }
        public Version ProtocolVersion { get; private set; }
        public Uri ResponseUri { get; private set; }
        public string Server { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public string StatusDescription { get; private set; }
	    

		public Stream GetResponseStream()
		{
			return decompressedResponseStream ?? responseStream;
		}

        /// <summary>
        /// Undoes the encodings named in Content-Encoding. Codings are listed in the order they
        /// were applied, so the list is reversed and the last one is undone first. For deflate,
        /// gzip, the raw stream is wrapped by GZipStream, which is in turn wrapped by
        /// DeflateStream. Any token other than gzip or deflate, including identity or an empty
        /// piece, throws WebException before anything is changed.
        /// </summary>
        public void DecompressResponseIfNeeded()
        {
            var encoding = Headers[HttpRequestHeader.ContentEncoding];
            if (string.IsNullOrEmpty(encoding))
				return;

			var encodings = new String[] {encoding};
			if (encoding.IndexOfAny(new Char[] {',', ';'}) != -1) {
				encodings = encoding.Split(new Char[] {',', ';'});
			}
			Array.Reverse(encodings);

			var inputStream = responseStream;
			foreach (var compressionType in encodings)
			{
				if (string.Equals(compressionType.Trim(), "gzip", StringComparison.OrdinalIgnoreCase)) {
					inputStream = new GZipStream(inputStream, CompressionMode.Decompress);
				} else if (string.Equals(compressionType.Trim(), "deflate", StringComparison.OrdinalIgnoreCase)) {
					inputStream = new DeflateStream(inputStream, CompressionMode.Decompress);
				} else {
					throw new WebException(String.Format("Unable to read request in '{0}' encoding", compressionType), null, WebExceptionStatus.ProtocolError, null);
				}
			}

			// Removing the header makes a second call return early, so the body is never
			// decompressed twice.
			this.Headers.Remove(HttpRequestHeader.ContentEncoding);
			// The decompressed data is read fully into memory and rewound, so later readers get a
			// seekable stream at position 0.
			if (!(inputStream is MemoryStream)) {
				// copy gzip to memory streams
				var buffer = new Byte[1024 * 100];
				var streamEx = new MemoryStream();
				Int32 count = 0;
				while ((count = inputStream.Read(buffer, 0, buffer.Length)) > 0) {
					streamEx.Write(buffer, 0, count);
				}
				streamEx.Flush();
				streamEx.Position = 0;
				decompressedResponseStream = streamEx;
			}
        }
	    
        public void Dispose()
        {
			if (decompressedResponseStream != null)
				decompressedResponseStream.Dispose();
			else
				responseStream.Dispose();
			response.Dispose();
        }
    }
}
