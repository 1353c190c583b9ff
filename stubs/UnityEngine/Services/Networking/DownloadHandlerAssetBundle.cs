// Stand-in for the Unity engine: UnityEngine.Networking.DownloadHandlerAssetBundle, which turns the body
// into an AssetBundle; with a version hash the bytes are kept in Caching and read from there next time.
using System;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly string url;
        private AssetBundle bundle;

        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc)
        {
            this.url = url;
            this.hash = hash;
        }

        internal Hash128 hash { get; private set; }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && base.GetData() != null)
                    bundle = AssetBundle.FromBytes(url, base.GetData());
                return bundle;
            }
        }

        internal override void Receive(byte[] bytes, long responseCode)
        {
            base.Receive(responseCode >= 400 ? null : bytes, responseCode);
        }

        protected override byte[] GetData()
        {
            throw new NotSupportedException("Raw data access is not supported for asset bundles");
        }

        protected override string GetText()
        {
            throw new NotSupportedException("String access is not supported for asset bundles");
        }
    }
}
