// Stand-in for the Unity engine: UnityEngine.Networking.DownloadHandler, which receives a request's body.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private byte[] received;
        private volatile bool completed;

        public bool isDone { get { return completed; } }

        public byte[] data { get { return GetData(); } }

        public string text { get { return GetText(); } }

        protected virtual byte[] GetData()
        {
            return completed ? received : null;
        }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? null : new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
        }

        internal virtual void Receive(byte[] bytes, long responseCode)
        {
            received = bytes;
            completed = true;
        }

        public virtual void Dispose()
        {
        }
    }
}
