// Stand-in for the Fyber SDK for Unity (FyberPlugin): an ad, its format and the outcomes of requests and shows.
// No ad is ever filled; an Ad that is started anyway finishes with an error.
using Plugins;

namespace FyberPlugin
{
    public enum AdFormat
    {
        REWARDED_VIDEO
    }

    public enum AdStatus
    {
        OK,
        Error
    }

    public sealed class Ad
    {
        private Ad()
        {
        }

        public string PlacementId { get; }

        public AdFormat AdFormat { get; }

        public void Start()
        {
            var result = new AdResult(AdStatus.Error, "ERROR", this.AdFormat);
            MainThread.Post(() => FyberCallback.RaiseAdFinished(result));
        }
    }

    public sealed class AdResult
    {
        internal AdResult(AdStatus status, string message, AdFormat adFormat)
        {
            this.Status = status;
            this.Message = message;
            this.AdFormat = adFormat;
        }

        public AdStatus Status { get; private set; }

        public string Message { get; private set; }

        public AdFormat AdFormat { get; private set; }
    }

    public sealed class RequestError
    {
        private RequestError()
        {
        }

        public string Description { get; }
    }
}
