/*
 * Wraps the Fyber rewarded-video SDK for four fixed placement keys: "nan", "afterfight", "aimer"
 * and "casino". The constructor starts the SDK, seeds three dictionaries with those keys and
 * subscribes to FyberCallback events. A request sends a placement request and parks its callback;
 * OnAdAvailable stores the returned Ad and calls that callback with true, while request failures
 * call every parked request callback with false. Showing starts the stored Ad, empties its slot
 * and parks a finish callback, which OnAdFinished calls with whether the video ran to its end.
 */
using System;
using FyberPlugin;
using System.Collections.Generic;
using UnityEngine;

namespace Ads
{
    public class MobileAdsHelper
    {
        const string AppIdAndroid = "YOUR_ANDROID_APP_ID";
        const string SecurityTokenAndroid = "YOUR_ANDROID_SECURITY_TOKEN";

        const string AppIdIos = "YOUR_IOS_APP_ID";
        const string SecurityTokenIos = "YOUR_IOS_SECURITY_TOKEN";

        const string AppIdAndroidTest = "YOUR_ANDROID_TEST_APP_ID";
        const string SecurityTokenAndroidTest = "YOUR_ANDROID_TEST_SECURITY_TOKEN";

        private const string AppIdIosTest = "YOUR_IOS_TEST_APP_ID";
        private const string SecurityTokenIosTest = "YOUR_IOS_TEST_SECURITY_TOKEN";

        /// <summary>
        /// Result of the SDK start; here it is only read back to log the user id.
        /// </summary>
        private Settings settings;
        /// <summary>
        /// True between Subscribe and UnSubscribe, so Disable and ReEnable never remove handlers
        /// that are absent or add them twice.
        /// </summary>
        private bool enabled;
        private bool testModeActivated;

        /// <summary>
        /// Replaced by the constructor's id before the SDK is started.
        /// </summary>
        private string userId = "madDogs_default";
        /// <summary>
        /// A null value means no ad is ready for that placement. Handlers write only to keys
        /// already present, so only the keys seeded by SetVideoTypes ever hold an Ad.
        /// </summary>
        private Dictionary<string, Ad> rewardedVideoAds = new Dictionary<string, Ad>();
        /// <summary>
        /// One pending callback per placement; a newer request overwrites the older callback
        /// without calling it.
        /// </summary>
        private Dictionary<string, Action<bool>> rewardedVideoAdsRequestCallbacks = new Dictionary<string, Action<bool>>();
        private Dictionary<string, Action<bool>> rewardedVideoAdsFinishedCallbacks = new Dictionary<string, Action<bool>>();

        /// <summary>
        /// SetVideoTypes must run before Subscribe, because an event that arrives before the keys
        /// are seeded neither stores its ad nor reaches a callback.
        /// </summary>
        public MobileAdsHelper(string id, bool testMode)
        {
            testModeActivated = testMode;
            Init(id);
            SetVideoTypes();
            Subscribe();
            StartPrecache();
        }

        /// <summary>
        /// Because HaveVideoInCache returns true, the result rests only on whether an Ad is stored
        /// for the key.
        /// </summary>
        public bool VideoAdIsLoaded(string addKeyCode)
        {
            return HaveVideoInCache() && CheckIfRewardedVideoIsAvailable(addKeyCode);
        }

        public void StopCaching()
        {
        }

        public void ContinueCaching()
        {
        }

        /// <summary>
        /// Without the load check, an unknown key returns silently, while a known key with no ad
        /// only logs, yet its callback is still parked and runs on the next rewarded-video finish.
        /// </summary>
        public void ShowVideoAd(string addKeyCode, Action<bool> callback, bool checkForLoadState = false)
        {
            if (checkForLoadState && !VideoAdIsLoaded(addKeyCode))
                return;

            ShowVideo(addKeyCode, callback);
        }

        public void RequestRewardedVideoAd(string addKeyCode, Action<bool> callback)
        {
            RequestAdd(addKeyCode, callback);
        }

        public void Disable()
        {
            if (!enabled)
                return;

            UnSubscribe();
            StopCaching();
        }

        public void ReEnable()
        {
            if (enabled)
                return;

            Subscribe();
            StartPrecache();
        }

        public bool CheckIfRewardedVideoIsAvailable(string addKeyCode)
        {
            return rewardedVideoAds.ContainsKey(addKeyCode) && rewardedVideoAds[addKeyCode] != null;
        }
        /// <summary>
        /// The placement id is sent both as the placement and as the "pub0" parameter. For an
        /// unseeded key the request still goes out, but no callback is kept.
        /// </summary>
        private void RequestAdd(string addKeyCode, Action<bool> callback)
        {
            RewardedVideoRequester requester = RewardedVideoRequester.Create().AddParameter("pub0", addKeyCode).WithPlacementId(addKeyCode).NotifyUserOnCompletion(false);
            requester.Request();

            if (rewardedVideoAdsRequestCallbacks.ContainsKey(addKeyCode))
            {
                rewardedVideoAdsRequestCallbacks[addKeyCode] = callback;
            }
        }

        /// <summary>
        /// The slot is emptied right after Start, so the same Ad cannot be started twice;
        /// OnAdStarted empties it again.
        /// </summary>
        private void ShowVideo(string addKeyCode, Action<bool> callBack)
        {
            if (!rewardedVideoAds.ContainsKey(addKeyCode))
                return;

            Ad ad = rewardedVideoAds[addKeyCode];

            if (ad != null)
            {
                ad.Start();
                Debug.Log("MobileAdsHelper: ShowVideo ON " + ad.PlacementId);
                rewardedVideoAds[addKeyCode] = null;
            }
            else
            {
                Debug.Log("MobileAdsHelper: ShowVideo OFF ");
            }

            if (rewardedVideoAdsFinishedCallbacks.ContainsKey(addKeyCode))
            {
                rewardedVideoAdsFinishedCallbacks[addKeyCode] = callBack;
            }
        }

        private void Init(string id)
        {
            userId = id;
            SetSettings();
        }

        /// <summary>
        /// The app id and token depend on test mode; manual precaching is turned on in the SDK.
        /// </summary>
        private void SetSettings()
        {
            settings = Fyber
                .With(GetAppId())
                .WithUserId(userId)
                .WithSecurityToken(GetSecurityToken())
                .WithManualPrecaching()
                .Start();

            Debug.Log("MobileAdsHelper: Fyber setted settings for user " + settings.GetUserId());
        }

        /// <summary>
        /// Chosen only by test mode, with no branch on platform; GetSecurityToken follows the same
        /// rule.
        /// </summary>
        private string GetAppId()
        {
            return testModeActivated ? AppIdAndroidTest : AppIdAndroid;
        }

        private string GetSecurityToken()
        {
            return testModeActivated ? SecurityTokenAndroidTest : SecurityTokenAndroid;
        }

        private void StartPrecache()
        {
        }

        private bool HaveVideoInCache()
        {
            return true;
        }

        #region Subscribes
        private void OnNativeExceptionReceivedFromSDK(string message)
        {
            Debug.Log("MobileAdsHelper: OnNativeExceptionReceivedFromSDK " + message);
        }

        /// <summary>
        /// Other formats are ignored. The callback is set to null after it is called, so a later ad
        /// for the same placement does not call it again. A callback that requests again from
        /// inside has its new callback overwritten by this null.
        /// </summary>
        private void OnAdAvailable(Ad ad)
        {
            if (ad.AdFormat != AdFormat.REWARDED_VIDEO)
                return;

            Debug.Log("MobileAdsHelper: OnAdAvailable id " + ad.PlacementId);

            if (rewardedVideoAds.ContainsKey(ad.PlacementId))
            {
                rewardedVideoAds[ad.PlacementId] = ad;
            }

            if (!rewardedVideoAdsRequestCallbacks.ContainsKey(ad.PlacementId))
                return;

            Action<bool> action = rewardedVideoAdsRequestCallbacks[ad.PlacementId];
            action?.Invoke(true);
            rewardedVideoAdsRequestCallbacks[ad.PlacementId] = null;
        }

        private void OnAdNotAvailable(AdFormat adFormat)
        {
            // Other formats return after logging and leave pending requests untouched.
            Debug.Log("MobileAdsHelper: OnAdNotAvailable adFormat " + adFormat);
            // Without an ad the pending requests are answered, as on a failed request.
            if (adFormat != AdFormat.REWARDED_VIDEO) return;
            FailPendingRequests();
        }

        private void OnRequestFail(RequestError requestError)
        {
            Debug.Log("MobileAdsHelper: OnRequestError: " + requestError.Description);
            // The failure has no placement id, so every pending request callback gets false.
            FailPendingRequests();
        }

        /// <summary>
        /// Every pending request callback gets false. All are cleared first, so a callback that
        /// requests again keeps its new request.
        /// </summary>
        private void FailPendingRequests()
        {
            Dictionary<string, Action<bool>> pending = new Dictionary<string, Action<bool>>(rewardedVideoAdsRequestCallbacks);
            ClearRewardedVideoAdsRequestCallbacks();
            foreach (string key in pending.Keys)
            {
                if (key == null)
                    continue;

                if (pending[key] != null)
                {
                    pending[key](false);
                }
            }
        }

        /// <summary>
        /// Empties the slot even when the start did not come through ShowVideo, so VideoAdIsLoaded
        /// turns false as soon as any rewarded video plays.
        /// </summary>
        private void OnAdStarted(Ad ad)
        {
            if (ad.AdFormat != AdFormat.REWARDED_VIDEO)
                return;

            if (rewardedVideoAds.ContainsKey(ad.PlacementId))
            {
                rewardedVideoAds[ad.PlacementId] = null;
            }

            Debug.Log("MobileAdsHelper: OnAdStarted ");
        }

        /// <summary>
        /// The result carries no placement, so every parked finish callback is called, not only the
        /// one for the shown video. The value is true only when the status is OK and the message is
        /// "CLOSE_FINISHED"; an OK status with another message gives false. The callbacks are
        /// cleared even for other formats.
        /// </summary>
        private void OnAdFinished(AdResult result)
        {
            if (result.AdFormat == AdFormat.REWARDED_VIDEO)
            {
                foreach (string key in rewardedVideoAdsFinishedCallbacks.Keys)
                {
                    if (rewardedVideoAdsFinishedCallbacks[key] == null)
                        continue;

                    rewardedVideoAdsFinishedCallbacks[key](result.Status == AdStatus.OK
                                                               && result.Message == "CLOSE_FINISHED");
                }

                Debug.Log("MobileAdsHelper: rewarded video closed with result: " + result.Status + "and message: " + result.Message);
            }

            ClearRewardedVideoAdsFinishedCallbacks();
            StartPrecache();
        }
        #endregion

        /// <summary>
        /// Sets each value to null instead of calling Clear, so the four keys stay present for the
        /// ContainsKey checks in ShowVideo and RequestAdd.
        /// </summary>
        private void ClearRewardedVideoAdsFinishedCallbacks()
        {
            rewardedVideoAdsFinishedCallbacks["nan"] = null;
            rewardedVideoAdsFinishedCallbacks["afterfight"] = null;
            rewardedVideoAdsFinishedCallbacks["aimer"] = null;
            rewardedVideoAdsFinishedCallbacks["casino"] = null;
        }

        /// <summary>
        /// Used by FailPendingRequests after copying the dictionary, so the keys survive and new
        /// requests can still be stored.
        /// </summary>
        private void ClearRewardedVideoAdsRequestCallbacks()
        {
            rewardedVideoAdsRequestCallbacks["nan"] = null;
            rewardedVideoAdsRequestCallbacks["afterfight"] = null;
            rewardedVideoAdsRequestCallbacks["aimer"] = null;
            rewardedVideoAdsRequestCallbacks["casino"] = null;
        }

        /// <summary>
        /// Each handler is added once per Subscribe; UnSubscribe removes the same six, so the pair
        /// must stay in step.
        /// </summary>
        private void Subscribe()
        {
            enabled = true;
            FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
            FyberCallback.AdAvailable += OnAdAvailable;
            FyberCallback.AdNotAvailable += OnAdNotAvailable;
            FyberCallback.RequestFail += OnRequestFail;
            FyberCallback.AdStarted += OnAdStarted;
            FyberCallback.AdFinished += OnAdFinished;
        }

        private void UnSubscribe()
        {
            enabled = false;
            FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
            FyberCallback.AdAvailable -= OnAdAvailable;
            FyberCallback.AdNotAvailable -= OnAdNotAvailable;
            FyberCallback.RequestFail -= OnRequestFail;
            FyberCallback.AdStarted -= OnAdStarted;
            FyberCallback.AdFinished -= OnAdFinished;
        }

        /// <summary>
        /// Clearing first lets a repeated call seed the keys again without Add throwing on
        /// duplicates.
        /// </summary>
        private void SetVideoTypes()
        {
            rewardedVideoAds.Clear();
            rewardedVideoAdsRequestCallbacks.Clear();
            rewardedVideoAdsFinishedCallbacks.Clear();

            rewardedVideoAds.Add("nan", null);
            rewardedVideoAds.Add("afterfight", null);
            rewardedVideoAds.Add("aimer", null);
            rewardedVideoAds.Add("casino", null);

            rewardedVideoAdsRequestCallbacks.Add("nan", null);
            rewardedVideoAdsRequestCallbacks.Add("afterfight", null);
            rewardedVideoAdsRequestCallbacks.Add("aimer", null);
            rewardedVideoAdsRequestCallbacks.Add("casino", null);

            rewardedVideoAdsFinishedCallbacks.Add("nan", null);
            rewardedVideoAdsFinishedCallbacks.Add("afterfight", null);
            rewardedVideoAdsFinishedCallbacks.Add("aimer", null);
            rewardedVideoAdsFinishedCallbacks.Add("casino", null);
        }
    }
}
