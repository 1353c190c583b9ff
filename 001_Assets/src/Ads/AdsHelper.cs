/*
 * Static entry point for rewarded video ads, keyed by the AdPlaceType enum. Init runs once: it
 * marks all four placements available, maps each enum value to a lowercase key string, and creates
 * a MobileAdsHelper, which starts the ad SDK. Every later call turns the enum into its key and
 * forwards it to that helper. Callers request an ad first and, once its callback reports true,
 * show it. Before Init, queries return false and requests answer their callback with false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ads
{
    public static class AdsHelper
    {
        /// <summary>
        /// Set as the last step of Init, so every guarded call stays a no-op or returns false until
        /// the helper exists.
        /// </summary>
        private static bool inited;
        private static MobileAdsHelper mobileAdsHelper;
        /// <summary>
        /// The strings here must equal the keys MobileAdsHelper seeds its dictionaries with, or its
        /// lookups and callbacks find nothing.
        /// </summary>
        private static Dictionary<AdPlaceType, string> adTypeConverter = new Dictionary<AdPlaceType, string>();
        private static Dictionary<AdPlaceType, bool> adTypeAvailibility = new Dictionary<AdPlaceType, bool>();

        public enum AdPlaceType : byte
        {
            NaN = 0,
            Casino = 1,
            AfterFight = 2,
            Aimer = 3
        }

        /// <summary>
        /// A second call returns at once, even with a different account id or test flag, so the
        /// first settings stay in force.
        /// </summary>
        public static void Init(string accountId, bool isTestMode)
        {
            if (inited)
                return;

            SetAvailableVideoAdsTypes();
            SetAdTypesConverter();
            // The constructor starts the SDK, seeds the placement dictionaries and subscribes to
            // SDK events.
            mobileAdsHelper = new MobileAdsHelper(accountId, isTestMode);
            inited = true;
        }

        public static bool IsInited()
        {
            return inited;
        }

        public static bool CheckAdTypeNecessityToShow(AdPlaceType adPlaceType)
        {
            if (!inited)
                return false;

            return CheckRewardVideoTypeNecessityToShow(adPlaceType);
        }

        /// <summary>
        /// No inited check here, because RequestRewardedVideoAd answers the callback with false
        /// when Init has not run.
        /// </summary>
        public static void TryRequestRewardedVideoAd(AdPlaceType adPlaceType, System.Action<bool> callback)
        {
           RequestRewardedVideoAd(adPlaceType, callback);

        }

        /// <summary>
        /// If no ad is loaded (not inited, never requested, or already shown), the callback is
        /// never invoked.
        /// </summary>
        public static void TryShowRewardedVideoAd(AdPlaceType adPlaceType, System.Action<bool> callback)
        {
            if (VideoAdIsLoaded(adPlaceType))
                ShowRewardedVideoAd(adPlaceType, callback);
        }

        public static void OnCloseFromWebGl()
        {

        }

        public static void OnErrorFromWebGl(string error)
        {
            return;
        }

        public static void OnCreditFromWebGl(float value)
        {
            return;
        }

        public static void OnAccumulationFromWebGl(string value)
        {
            return;
        }

        public static void StopCaching()
        {
            if (!inited)
                return;

            mobileAdsHelper.StopCaching();
        }

        public static void ContinueCaching()
        {
            if (!inited)
                return;

            mobileAdsHelper.ContinueCaching();
        }

        public static void Disable()
        {
            if (!inited)
                return;

            mobileAdsHelper.Disable();
        }

        public static void ReEnable()
        {
            if (!inited)
                return;

            mobileAdsHelper.ReEnable();
        }

        private static void SetAvailableVideoAdsTypes()
        {
            adTypeAvailibility.Clear();
            adTypeAvailibility.Add(AdPlaceType.AfterFight, true);
            adTypeAvailibility.Add(AdPlaceType.Aimer, true);
            adTypeAvailibility.Add(AdPlaceType.Casino, true);
            adTypeAvailibility.Add(AdPlaceType.NaN, true);
        }

        private static bool CheckRewardVideoTypeNecessityToShow(AdPlaceType adPlaceType)
        {
            // The indexer throws for an enum value that has no entry, e.g. (AdPlaceType)5; each of
            // the four named values is present.
            return adTypeAvailibility[adPlaceType] && CheckAdForAlreadyShownCount(adPlaceType);


        }

        private static bool CheckAdForAlreadyShownCount(AdPlaceType adPlaceType)
        {
            return true;
        }

        private static void ShowRewardedVideoAd(AdPlaceType adPlaceType, System.Action<bool> callback)
        {
            if (!inited)
            {
                callback?.Invoke(false);
                return;
            }
            
            mobileAdsHelper.ShowVideoAd(adTypeConverter[adPlaceType], callback);
        }

        private static void RequestRewardedVideoAd(AdPlaceType adPlaceType, System.Action<bool> callback)
        {
            if (!inited)
            {
                callback?.Invoke(false);
                return;
            }

            mobileAdsHelper.RequestRewardedVideoAd(adTypeConverter[adPlaceType], callback);
        }

        private static bool VideoAdIsLoaded(AdPlaceType adPlaceType)
        {
            if (!inited)
                return false;

            return mobileAdsHelper.VideoAdIsLoaded(adTypeConverter[adPlaceType]);
        }

        /// <summary>
        /// There is no Clear here; Init's guard keeps this to a single call, so Add never meets an
        /// existing key.
        /// </summary>
        private static void SetAdTypesConverter()
        {
            adTypeConverter.Add(AdPlaceType.NaN, "nan");
            adTypeConverter.Add(AdPlaceType.AfterFight, "afterfight");
            adTypeConverter.Add(AdPlaceType.Aimer, "aimer");
            adTypeConverter.Add(AdPlaceType.Casino, "casino");
        }

    }

}
