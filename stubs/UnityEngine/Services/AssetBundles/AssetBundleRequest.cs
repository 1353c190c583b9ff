// Stand-in for the Unity engine: UnityEngine.AssetBundleRequest. Placeholder assets load at once, so the
// request is already done when it is returned.
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            allAssets = asset == null ? new Object[0] : new[] { asset };
            Complete();
        }

        public Object asset { get; private set; }

        public Object[] allAssets { get; private set; }
    }
}
