// Stand-in for the Odnoklassniki SDK for Unity (OK): initialises, but never signs in; Auth reports false and every
// API call an error, on the main thread's next turn. Its types live in Odnoklassniki.HTTP, the namespace
// SocialAPI.cs imports.
using System;
using Plugins;

namespace Odnoklassniki.HTTP
{
    public static class OK
    {
        private const string NotLoggedIn = "Odnoklassniki is not available: no user is logged in.";

        public static bool IsLoggedIn { get { return AccessToken != null; } }

        public static string AccessToken { get { return null; } }

        public static void Init(Action<bool> callback)
        {
            if (callback != null)
                MainThread.Post(() => callback(true));
        }

        public static void Auth(Action<bool> callback)
        {
            if (callback != null)
                MainThread.Post(() => callback(false));
        }

        public static void GetCurrentUser(Action<OKUserInfo> callback, params OKUserInfo.Field[] fields)
        {
            if (callback != null)
                MainThread.Post(() => callback(null));
        }

        public static void API(string method, Method httpMethod, OKRequestCallback callback, bool useSession)
        {
            Report(callback);
        }

        public static void OpenInviteDialog(OKRequestCallback callback, string text, string[] uids)
        {
            Report(callback);
        }

        private static void Report(OKRequestCallback callback)
        {
            if (callback != null)
                MainThread.Post(() => callback(new Response(NotLoggedIn)));
        }
    }
}
