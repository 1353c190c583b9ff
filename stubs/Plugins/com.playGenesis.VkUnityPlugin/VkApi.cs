// Stand-in for the VK SDK for Unity (com.playGenesis.VkUnityPlugin.VkApi): never signs in (LoggedIn is never
// raised); every API call reports an error to its callback on the main thread's next turn.
using System;
using Plugins;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    public sealed class VkApi
    {
        private static VkApi instance;
        private static readonly VKToken Token = new VKToken();

        private VkApi()
        {
        }

        public static VkApi VkApiInstance
        {
            get
            {
                if (instance == null)
                    instance = new VkApi();
                return instance;
            }
        }

        public static VKToken CurrentToken { get { return Token; } }

        public event Action LoggedIn;

        public void Login()
        {
            Debug.Log("VK: login is not available.");
        }

        public void Call(VKRequest request)
        {
            if (request == null) throw new ArgumentNullException("request");

            request.error = new VKError { error_msg = "VK is not available: no user is logged in." };
            if (request.CallBackFunction != null)
                MainThread.Post(() => request.CallBackFunction(request));
        }
    }
}
