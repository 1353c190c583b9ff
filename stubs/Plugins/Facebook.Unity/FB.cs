// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): initialises, but never signs in; login, Graph API
// and invite calls report an error result on the main thread's next turn.
using System;
using System.Collections.Generic;
using Plugins;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string NotLoggedIn = "Facebook is not available: no user is logged in.";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// Always null in this stub, while the SDK returns the app id set in its Facebook settings.
        /// </summary>
        public static string AppId { get { return null; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                MainThread.Post(() => onInitComplete());
        }

        /// <summary>
        /// Only logs here, while the SDK sends an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
            Debug.Log("Facebook: app activation event.");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Report(callback, "Facebook login is not available.");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Report(callback, NotLoggedIn);
        }

        private static void Report<T>(FacebookDelegate<T> callback, string error) where T : class, IResult
        {
            if (callback == null) return;
            var result = new ErrorResult(error) as T;
            MainThread.Post(() => callback(result));
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                Report(callback, NotLoggedIn);
            }
        }
    }
}
