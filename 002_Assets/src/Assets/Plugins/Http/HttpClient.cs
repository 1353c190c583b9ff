/*
 * Wraps a request factory with the address and header handling every call shares, then turns the
 * factory's response promise into a string or an in-memory stream. Each public request method
 * merges DefaultHeaders into the caller's headers and resolves the address against BaseAddress
 * before handing both to the factory's Get or Post. The Download and Upload variants chain a
 * continuation that reads the finished HttpResponse, disposes it and yields the body. Timeout and
 * Abort are forwarded to the same factory instance.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Text;
using Assets.Plugins.Async;
using UnityEngine;

namespace Assets.Plugins.Http
{
    public class HttpClient
	{
		/// <summary>
		/// Upper bound on the declared ContentLength accepted by ReadResponseAsStream, checked
		/// before any bytes are read. String reads do not check it. A response whose length is
		/// unknown or not positive passes the check and is copied in full.
		/// </summary>
		private const int MaxResponseContentLength = 1024 * 1024 * 10; // 10 MB
		
		private readonly IHttpRequestFactory requestFactory;


	    public HttpClient(Uri baseAddress = null)
        {
            UnitySynchronizationContext.GetOrCreate();
            
            BaseAddress = baseAddress;
            DefaultHeaders = new NameValueCollection();
            DefaultEncoding = Encoding.UTF8;
            requestFactory = new UnityHttpRequestFactory();
        }

        public Uri BaseAddress { get; private set; }
		public Encoding DefaultEncoding { get; set; }
		public NameValueCollection DefaultHeaders { get; set; }
		public TimeSpan Timeout {
			get { return requestFactory.Timeout; }
			set { requestFactory.Timeout = value; }
		}
		
		public Promise<HttpResponse> Get(Uri address, NameValueCollection headers, HttpRequestOptions options = HttpRequestOptions.None)
		{
			headers = CombineHeaders(headers, DefaultHeaders);
            address = MakeValidAddress(address);

			return requestFactory.Get(address, headers, options);
		}

		public Promise<HttpResponse> Post(Uri address, Stream content, NameValueCollection headers, HttpRequestOptions options = HttpRequestOptions.None)
		{
			headers = CombineHeaders(headers, DefaultHeaders);
            address = MakeValidAddress(address);

			return requestFactory.Post(address, content, headers, options);
		}
        
		public Promise<String> DownloadAsString(Uri address, NameValueCollection headers, HttpRequestOptions options = HttpRequestOptions.None)
        {
			headers = CombineHeaders(headers, DefaultHeaders);
            address = MakeValidAddress(address);

			var getResponse = requestFactory.Get(address, headers, options);
		    var result = getResponse.ContinueWith(p => ReadResponseAsString(p.GetResult()));
		    return result;
		}
		
		public Promise<String> UploadAsString(Uri address, String content, Encoding encoding, NameValueCollection headers, HttpRequestOptions options = HttpRequestOptions.None)
        {
			headers = CombineHeaders(headers, DefaultHeaders);
            address = MakeValidAddress(address);
			// A null encoding falls back to DefaultEncoding. Null content is sent as an empty body
			// through Stream.Null rather than failing in GetBytes.
			encoding = encoding ?? DefaultEncoding;

            var contentStream = content != null ? new MemoryStream(encoding.GetBytes(content)) : Stream.Null;
			var getResponse = requestFactory.Post(address, contentStream, headers, options);
            var result = getResponse.ContinueWith(p => ReadResponseAsString(p.GetResult()));
            return result;
		}
		
		public Promise<Stream> DownloadAsStream(Uri address, NameValueCollection headers, HttpRequestOptions options = HttpRequestOptions.None)
        {
			headers = CombineHeaders(headers, DefaultHeaders);
            address = MakeValidAddress(address);

			var getResponse = requestFactory.Get(address, headers, options);
            var result = getResponse.ContinueWith(p => ReadResponseAsStream(p.GetResult()));
            return result;
		}
        
		public Promise<Stream> UploadAsStream(Uri address, Stream contentStream, NameValueCollection headers, HttpRequestOptions options = HttpRequestOptions.None)
		{
			headers = CombineHeaders(headers, DefaultHeaders);
            address = MakeValidAddress(address);

			var getResponse = requestFactory.Post(address, contentStream, headers, options);
            var result = getResponse.ContinueWith(p => ReadResponseAsStream(p.GetResult()));
            return result;
		}

        /// <summary>
        /// Copies each default header the caller did not set into the caller's own collection,
        /// which is modified in place and returned, so caller values win. For example, headers
        /// {Accept: json} with defaults {Accept: xml, X-Id: 7} yields {Accept: json, X-Id: 7}. A
        /// null headers argument gets a fresh collection, so the defaults still apply.
        /// </summary>
        private NameValueCollection CombineHeaders(NameValueCollection headers, NameValueCollection defaultHeaders)
        {
            if (headers == null)
                headers = new NameValueCollection();
            if (defaultHeaders == null)
                return headers;

            foreach (var headerName in defaultHeaders.AllKeys)
            {
                if (headers[headerName] == null) headers.Add(headerName, defaultHeaders.Get(headerName));
            }

            return headers;
        }

        public void Abort()
        {
            requestFactory.Abort();
        }

        private Uri MakeValidAddress(Uri address)
        {
            if (address == null)
            {
                address = BaseAddress;
            }
            else if (!address.IsAbsoluteUri && BaseAddress != null)
            {
                address = new Uri(BaseAddress, address);
            }

            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            return address;
        }

		private String ReadResponseAsString(HttpResponse webResponse)
		{
			// The nested usings dispose the reader, the body stream and then the response once the
			// whole body is read. The text is decoded with DefaultEncoding, whatever the
			// response's CharacterSet says.
			using (webResponse)
			using (var responseStream = webResponse.GetResponseStream()) 
            using (var streamReader = new StreamReader(responseStream, DefaultEncoding))
			{
				var responseString = streamReader.ReadToEnd();
				return responseString;
			}
		}

		private Stream ReadResponseAsStream(HttpResponse webResponse)
		{
			using (webResponse)
			using (var responseStream = webResponse.GetResponseStream()) 
			{
				if (webResponse.ContentLength > MaxResponseContentLength)
					throw new InvalidOperationException(string.Format("Response body is too big {1} bytes (max: {0} bytes)", MaxResponseContentLength, webResponse.ContentLength));
				
				// A body that is already in memory is rewrapped. Any other stream is copied in 100
				// KB chunks into a MemoryStream that is presized to ContentLength, or to the chunk
				// size when the length is not positive.
				var contentStream = responseStream as MemoryStream;
				if (contentStream == null)
				{
					var buffer = new Byte[1024 * 100];
					contentStream = new MemoryStream(webResponse.ContentLength > 0 ? (Int32)webResponse.ContentLength : buffer.Length);
					Int32 count = 0;
					while ((count = responseStream.Read(buffer, 0, buffer.Length)) > 0)
						contentStream.Write(buffer, 0, count);
					contentStream.Flush();
					contentStream.Position = 0;
				} else
				{
					// Wraps the same underlying array in a new stream, which stays readable after
					// the using block disposes the original. GetBuffer needs a publicly visible
					// buffer, like the one the WWW path of HttpResponse creates.
					contentStream = new MemoryStream(contentStream.GetBuffer());
				}
				
				contentStream.Position = 0;
				return contentStream;
				
			}
		}

        public interface IHttpRequestFactory
        {
            TimeSpan Timeout { get; set; }
            Promise<HttpResponse> Get(Uri address, NameValueCollection headers, HttpRequestOptions options);
            Promise<HttpResponse> Post(Uri address, Stream content, NameValueCollection headers, HttpRequestOptions options);
            void Abort();
        }
    }
}
