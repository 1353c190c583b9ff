/*
 * Browser-side counterpart to the mobile helper. While isActivated is true it reports every
 * placement as loaded and answers requests at once with that flag. Showing stores one result
 * callback and runs a JavaScript function in the page. The page reports back through the
 * OnXFromWebGl methods, and only a credit counts as success; close, error and accumulation report
 * false.
 */
using System;
using UnityEngine;

namespace Ads
{
    public class WebGlHelper
    {
        const string Url = "http://video-ads.example/";

        private bool isActivated = true;

        private string userId;
        /// <summary>
        /// Only one pending result: a new ShowVideo replaces it, and it is cleared only after a
        /// credit fires, so after close or error a later page event can call it again.
        /// </summary>
        private Action<bool> videoShowedCallback;
        
        public WebGlHelper(string id)
        {
            userId = id;
        }

        /// <summary>
        /// The placement key is not read; the answer depends only on the activation flag.
        /// </summary>
        public bool VideoAdIsLoaded(string addKeyCode)
        {
            return isActivated;
        }

        public void OnCloseFromWebGl()
        {
            if (videoShowedCallback != null)
                videoShowedCallback(false);
        }
        
        public void OnErrorFromWebGl(string error)
        {
            if (videoShowedCallback != null)
                videoShowedCallback(false);
        }

        public void OnCreditFromWebGl(float value)
        {
            if (videoShowedCallback != null)
            {
                // The callback is copied and cleared before the call, so a callback that starts
                // another show keeps the new callback it stores.
                var callback = videoShowedCallback;
                videoShowedCallback = null;
                callback(true);
            }
        }

        public void OnAccumulationFromWebGl(string value)
        {
            if (videoShowedCallback != null)
                videoShowedCallback(false);
        }

        public void ShowVideoAd(string addKeyCode, Action<bool> callback, bool checkForLoadState = false)
        {
            ShowVideo(addKeyCode, callback);
        }

        public void RequestRewardedVideoAd(string addKeyCode, Action<bool> callback)
        {
            // Answers synchronously, before the method returns, with no page round trip.
            callback(isActivated);
        }

        private void ShowVideo(string addKeyCode, Action<bool> callBack)
        {
            if (!isActivated)
            {
                callBack(false);
                return;
            }
            
            videoShowedCallback = callBack;

            // The result arrives later, when the page calls one of the OnXFromWebGl methods; until
            // then the stored callback waits.
            Application.ExternalEval("jsShowVideoAd()");
            Debug.Log("ShowVideo " + userId);
        }
    }
}
