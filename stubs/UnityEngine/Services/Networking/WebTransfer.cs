// Stand-in for the Unity engine's web transport behind UnityWebRequest and WWW: one request run on the
// thread pool through System.Net.Http (file: URLs and plain paths read the file, asset bundles with a
// version hash go through Caching). The frame loop sees the result by polling isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebTransfer
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.None, CookieContainer = new CookieContainer() })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private readonly string url;
        private readonly string method;
        private readonly byte[] body;
        private readonly IEnumerable<KeyValuePair<string, string>> headers;
        private readonly int timeoutSeconds;
        private readonly Hash128 cacheHash;
        private readonly AsyncOperation operation;
        private readonly DownloadHandler handler;
        private volatile bool done;
        private volatile bool aborted;
        private volatile bool bodySent;
        private long received;
        private long expected = -1;
        private string networkError;
        private long responseCode = -1;
        private string reasonPhrase;
        private byte[] data;
        private Dictionary<string, string> responseHeaders;

        public WebTransfer(string url, string method, byte[] body, IEnumerable<KeyValuePair<string, string>> headers, int timeoutSeconds,
            Hash128 cacheHash, AsyncOperation operation, DownloadHandler handler)
        {
            this.url = url;
            this.method = method;
            this.body = body;
            this.headers = headers;
            this.timeoutSeconds = timeoutSeconds;
            this.cacheHash = cacheHash;
            this.operation = operation;
            this.handler = handler;
            Task.Run(new Func<Task>(RunAsync));
        }

        public bool isDone { get { return done; } }
        public string NetworkError { get { return done ? networkError : null; } }
        public long ResponseCode { get { return done ? responseCode : -1; } }
        public string ReasonPhrase { get { return done ? reasonPhrase : null; } }
        public byte[] Data { get { return done ? data : null; } }
        public Dictionary<string, string> ResponseHeaders { get { return done ? responseHeaders : null; } }
        /// <summary>
        /// Upload progress here only jumps from 0 to 1 once the response headers arrive, unlike
        /// Unity's UnityWebRequest, which reports the fraction of the body sent.
        /// </summary>
        public float UploadProgress { get { return done || bodySent ? 1f : 0f; } }

        public float DownloadProgress
        {
            get
            {
                if (done)
                    return 1f;
                long total = Interlocked.Read(ref expected);
                return total > 0 ? Math.Min(1f, Interlocked.Read(ref received) / (float)total) : 0f;
            }
        }

        public void Abort()
        {
            if (done)
                return;
            aborted = true;
            cancellation.Cancel();
        }

        private async Task RunAsync()
        {
            try
            {
                string path = LocalPath(url);
                if (path != null)
                {
                    Finish(File.ReadAllBytes(path), 200, "OK");
                }
                else if (cacheHash.isValid && Caching.TryRead(url, cacheHash, out data))
                {
                    Finish(data, 200, "OK");
                }
                else
                {
                    await SendAsync();
                    if (cacheHash.isValid && responseCode >= 200 && responseCode < 300)
                        Caching.Write(url, cacheHash, data);
                }
            }
            catch (OperationCanceledException)
            {
                networkError = aborted ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                networkError = e.GetBaseException().Message;
            }
            finally
            {
                if (responseHeaders == null)
                    responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (data == null)
                    data = new byte[0];
                if (handler != null && networkError == null)
                    handler.Receive(data, responseCode);
                done = true;
                Thread.MemoryBarrier();
                if (operation != null)
                    operation.Complete();
            }
        }

        private async Task SendAsync()
        {
            if (timeoutSeconds > 0)
                cancellation.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
            {
                if (body != null)
                    request.Content = new ByteArrayContent(body);
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    else if (request.Content != null && !string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellation.Token))
                {
                    bodySent = true;
                    Dictionary<string, string> received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                        received[header.Key] = string.Join(", ", header.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                        received[header.Key] = string.Join(", ", header.Value);
                    responseHeaders = received;
                    Interlocked.Exchange(ref expected, response.Content.Headers.ContentLength ?? -1);
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    using (MemoryStream buffer = new MemoryStream())
                    {
                        byte[] chunk = new byte[81920];
                        int count;
                        while ((count = await stream.ReadAsync(chunk, 0, chunk.Length, cancellation.Token)) > 0)
                        {
                            buffer.Write(chunk, 0, count);
                            Interlocked.Add(ref this.received, count);
                            if (operation != null)
                                operation.progress = DownloadProgress;
                        }
                        Finish(buffer.ToArray(), (long)response.StatusCode, response.ReasonPhrase);
                    }
                }
            }
        }

        private void Finish(byte[] bytes, long code, string reason)
        {
            data = bytes;
            responseCode = code;
            reasonPhrase = reason;
        }

        private static string LocalPath(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return new Uri(url).LocalPath;
            return url.Contains("://") ? null : url;
        }
    }
}
