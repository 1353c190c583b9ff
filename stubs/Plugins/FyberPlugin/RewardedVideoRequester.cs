// Stand-in for the Fyber SDK for Unity (FyberPlugin.RewardedVideoRequester): there is never an ad to fill a request,
// so Request raises FyberCallback.AdNotAvailable on the main thread's next turn.
using Plugins;

namespace FyberPlugin
{
    public sealed class RewardedVideoRequester
    {
        private RewardedVideoRequester()
        {
        }

        public static RewardedVideoRequester Create()
        {
            return new RewardedVideoRequester();
        }

        public RewardedVideoRequester AddParameter(string key, string value)
        {
            return this;
        }

        public RewardedVideoRequester WithPlacementId(string placementId)
        {
            return this;
        }

        public RewardedVideoRequester NotifyUserOnCompletion(bool notifyUserOnCompletion)
        {
            return this;
        }

        public void Request()
        {
            MainThread.Post(() => FyberCallback.RaiseAdNotAvailable(AdFormat.REWARDED_VIDEO));
        }
    }
}
