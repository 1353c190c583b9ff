// Stand-in for the Unity engine: UnityEngine.WWW, handed on to System.Net.Http like UnityWebRequest
// (a request with post data is a POST, otherwise a GET; file: URLs and plain paths read the file).
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebTransfer transfer;
        private readonly DownloadHandlerBuffer buffer = new DownloadHandlerBuffer();
        private AssetBundle bundle;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Dictionary<string, string> all = headers == null
                ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
            if (postData != null && !all.ContainsKey("Content-Type"))
                all["Content-Type"] = "application/x-www-form-urlencoded";
            transfer = new WebTransfer(url, postData == null ? "GET" : "POST", postData, all, 0, default(Hash128), null, buffer);
        }

        public string url { get; private set; }

        public bool isDone { get { return transfer.isDone; } }

        public override bool keepWaiting { get { return !transfer.isDone; } }

        public float progress { get { return transfer.DownloadProgress; } }

        public float uploadProgress { get { return transfer.UploadProgress; } }

        public string error
        {
            get
            {
                if (!transfer.isDone)
                    return null;
                if (transfer.NetworkError != null)
                    return transfer.NetworkError;
                return transfer.ResponseCode >= 400 ? transfer.ResponseCode + " " + transfer.ReasonPhrase : null;
            }
        }

        public byte[] bytes { get { return transfer.isDone ? transfer.Data : new byte[0]; } }

        public string text { get { return transfer.isDone ? buffer.text ?? string.Empty : string.Empty; } }

        public Dictionary<string, string> responseHeaders
        {
            get { return transfer.isDone ? transfer.ResponseHeaders : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && transfer.isDone && error == null)
                    bundle = AssetBundle.FromBytes(url, transfer.Data);
                return bundle;
            }
        }

        public void Dispose()
        {
            transfer.Abort();
        }
    }
}
