// Stand-in for Google Play Games plugin for Unity (GooglePlayGames.PlayGamesPlatform): activates, but never
// signs in; Authenticate reports false on the main thread's next turn. Activate does not replace the engine's
// Social.Active.
using System;
using GooglePlayGames.BasicApi;
using Plugins;
using UnityEngine;

namespace GooglePlayGames
{
    public sealed class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private static PlayGamesClientConfiguration configuration;
        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        private PlayGamesPlatform()
        {
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        public PlayGamesLocalUser localUser { get { return this.user; } }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            if (config == null) throw new ArgumentNullException("config");
            configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            if (DebugLogEnabled)
                Debug.Log("PlayGamesPlatform activated" + (configuration == null ? " without a configuration." : "."));
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public void Authenticate(Action<bool> callback)
        {
            if (DebugLogEnabled)
                Debug.Log("PlayGamesPlatform: sign-in is not available.");
            if (callback != null)
                MainThread.Post(() => callback(false));
        }

        /// <summary>
        /// Always hands null here, while the plugin passes the signed-in player's ID token.
        /// </summary>
        public void GetIdToken(Action<string> callback)
        {
            if (callback != null)
                MainThread.Post(() => callback(null));
        }
    }
}
