// Stand-in for the VK SDK for Unity (com.playGenesis.VkUnityPlugin): a request, its error and the session token.
using System;

namespace com.playGenesis.VkUnityPlugin
{
    public sealed class VKRequest
    {
        public string url;
        public Action<VKRequest> CallBackFunction;
        public string response { get; private set; }
        public VKError error;
    }

    public sealed class VKError
    {
        public string error_msg;
    }

    public sealed class VKToken
    {
        public string access_token { get; }
        public string user_id { get; }
    }
}
