using System;
using UnityEngine;

namespace Assets.Plugins.AppleGameCenter
{
    public class AppleGameCenter : MonoBehaviour
    {
        [NonSerialized]
        private Action<bool, string> callback;

        /// <summary>
        /// Generates a signature for verifying user identity on server side.
        /// </summary>
        /// <param name="callback">
        /// A function called after processing finishes.
        /// Signature: (success, result or error)
        ///   success - true if the identity verification signature was successfully generated.
        ///   result or error - a JSON encoded string containing the following data: {
        ///     playerId - The playerID of the local player.
        ///     bundleId - The bundleID for the game associated with the playerID.
        ///     timestamp - Timestamp used when the signature string was generated.
        ///     salt - SHA-256 hash.
        ///     signature - A base-64 encoded string of the signature.
        ///     error - An NSError object containing information on why signature generation failed.
        ///   }
        /// </param>
        public static void GenerateIdentityVerificationSignature(Action<bool, string> callback)
        {
            // The lookup by name makes repeated calls share one object and one pending callback.
            GameObject go = GameObject.Find("_GameCenterAuth") ?? new GameObject("_GameCenterAuth", typeof(AppleGameCenter));
            var comp = go.GetComponent<AppleGameCenter>();
            // A newer call replaces a callback that has not yet been answered.
            comp.callback = callback;
            // Failure is always reported at once, so the callback runs with false before this
            // method returns.
            comp.OnError("Apple's GameCenter is not available on current platform.");
        }

        private void OnSuccess(string resultJson)
        {
            if (callback != null) { callback(true, resultJson); }
            // Clearing the callback means each callback runs at most once.
            callback = null;
        }

        private void OnError(string error)
        {
            // A null error is logged with fallback text, but the callback still receives null.
            Debug.LogError(error ?? "An unknown error occurred in native code.");
            if (callback != null) { callback(false, error); }
            callback = null;
        }
    }
}
