// Stand-in for the Unity engine: UnityEngine.Networking.UploadHandler, the body a request sends.
using System;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;

        public byte[] data { get { return payload; } }

        public string contentType { get; set; }

        public virtual void Dispose()
        {
        }
    }
}
