// Stand-in for the Fyber SDK for Unity (FyberPlugin.FyberCallback): the SDK's events.
using System;

namespace FyberPlugin
{
    public static class FyberCallback
    {
        /// <summary>
        /// This stub can raise only AdNotAvailable and AdFinished, while the SDK raises them all.
        /// </summary>
        public static event Action<Ad> AdAvailable;
        public static event Action<AdFormat> AdNotAvailable;
        public static event Action<RequestError> RequestFail;
        public static event Action<Ad> AdStarted;
        public static event Action<AdResult> AdFinished;
        public static event Action<string> NativeError;

        internal static void RaiseAdNotAvailable(AdFormat adFormat)
        {
            var handler = AdNotAvailable;
            if (handler != null)
                handler(adFormat);
        }

        internal static void RaiseAdFinished(AdResult result)
        {
            var handler = AdFinished;
            if (handler != null)
                handler(result);
        }
    }
}
