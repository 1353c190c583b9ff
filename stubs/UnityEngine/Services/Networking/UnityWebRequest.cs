// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequest, handed on to System.Net.Http.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private WebTransfer transfer;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { return transfer != null && transfer.isDone; } }
        public bool isNetworkError { get { return transfer != null && transfer.NetworkError != null; } }
        public bool isError { get { return isNetworkError; } }
        public long responseCode { get { return transfer == null ? -1 : transfer.ResponseCode; } }

        public string error
        {
            get
            {
                if (transfer == null || !transfer.isDone)
                    return null;
                if (transfer.NetworkError != null)
                    return transfer.NetworkError;
                return transfer.ResponseCode >= 400 ? "HTTP/1.1 " + transfer.ResponseCode + " " + transfer.ReasonPhrase : null;
            }
        }

        public float downloadProgress
        {
            get
            {
                if (transfer == null)
                    return -1f;
                return downloadHandler == null && !transfer.isDone ? 0.5f : transfer.DownloadProgress;
            }
        }

        public float uploadProgress { get { return transfer == null ? -1f : transfer.UploadProgress; } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            // The crc reaches DownloadHandlerAssetBundle, which in this stub never stores or
            // checks it, while Unity rejects a bundle whose nonzero crc does not match.
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, hash, crc), null);
        }

        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (transfer != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation(this);
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (uploadHandler != null && uploadHandler.contentType != null && !headers.ContainsKey("Content-Type"))
                headers["Content-Type"] = uploadHandler.contentType;
            DownloadHandlerAssetBundle bundleHandler = downloadHandler as DownloadHandlerAssetBundle;
            Hash128 cacheHash = bundleHandler != null ? bundleHandler.hash : default(Hash128);
            transfer = new WebTransfer(url, method, uploadHandler == null ? null : uploadHandler.data, headers, timeout, cacheHash, operation, downloadHandler);
            return operation;
        }

        public void Abort()
        {
            if (transfer != null)
                transfer.Abort();
        }

        public void Dispose()
        {
            Abort();
            if (downloadHandler != null)
                downloadHandler.Dispose();
            if (uploadHandler != null)
                uploadHandler.Dispose();
        }
    }
}
