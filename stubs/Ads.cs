// Stand-in for the AnyThink ad SDK (AnyThinkAds.Api) and its MiniJSON, which hands on to Newtonsoft.Json.
// Loads succeed and call back unless the host turned ad fill off; shows call their callbacks and print.
using System.Collections.Generic;
using UnityEngine;

namespace AnyThinkAds.ThirdParty.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) { return Newtonsoft.Json.JsonConvert.SerializeObject(obj); }
    }
}

namespace AnyThinkAds.Api
{
    public interface ATRewardedVideoListener
    {
        void onRewardedVideoAdLoaded(string placementId);
        void onRewardedVideoAdLoadFail(string placementId, string code, string message);
        void onRewardedVideoAdPlayStart(string placementId, ATCallbackInfo callbackInfo);
        void onReward(string placementId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayEnd(string placementId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayFail(string placementId, string code, string message);
        void onRewardedVideoAdPlayClosed(string placementId, bool isReward, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayClicked(string placementId, ATCallbackInfo callbackInfo);
    }

    public interface ATBannerAdListener
    {
        void onAdAutoRefreshFail(string unitId, string code, string message);
        void onAdLoadFail(string unitId, string code, string message);
        void onAdAutoRefresh(string unitId, ATCallbackInfo callbackInfo);
        void onAdClick(string unitId, ATCallbackInfo callbackInfo);
        void onAdClose(string unitId);
        void onAdCloseButtonTapped(string unitId, ATCallbackInfo callbackInfo);
        void onAdImpress(string unitId, ATCallbackInfo callbackInfo);
        void onAdLoad(string unitId);
    }

    public interface ATInterstitialAdListener
    {
        void onInterstitialAdFailedToShow(string unitId);
        void onInterstitialAdLoadFail(string unitId, string code, string message);
        void onInterstitialAdClick(string unitId, ATCallbackInfo callbackInfo);
        void onInterstitialAdClose(string unitId, ATCallbackInfo callbackInfo);
        void onInterstitialAdEndPlayingVideo(string unitId, ATCallbackInfo callbackInfo);
        void onInterstitialAdFailedToPlayVideo(string unitId, string code, string message);
        void onInterstitialAdLoad(string unitId);
        void onInterstitialAdShow(string unitId, ATCallbackInfo callbackInfo);
        void onInterstitialAdStartPlayingVideo(string unitId, ATCallbackInfo callbackInfo);
    }

    public interface ATNativeAdListener
    {
        void onAdLoaded(string placementId);
        void onAdLoadFail(string placementId, string code, string message);
        void onAdImpressed(string placementId, ATCallbackInfo callbackInfo);
        void onAdClicked(string placementId, ATCallbackInfo callbackInfo);
        void onAdVideoStart(string placementId);
        void onAdVideoEnd(string placementId);
        void onAdVideoProgress(string placementId, int progress);
        void onAdCloseButtonClicked(string placementId, ATCallbackInfo callbackInfo);
    }

    public class ATCallbackInfo
    {
        readonly string m_PlacementId;
        internal ATCallbackInfo(string placementId) { m_PlacementId = placementId; }
        public Dictionary<string, object> toDictionary() { return new Dictionary<string, object> { { "placement_id", m_PlacementId } }; }
    }

    public static class ATSDKAPI
    {
        /// <summary>Ad fill, set by the host: off makes every load fail.</summary>
        public static bool Fill = true;
        static string s_Channel;

        public static void setChannel(string channel) { s_Channel = channel; }
        /// <summary>
        /// This does nothing here, whereas the SDK's call switches its debug logging on or off.
        /// </summary>
        public static void setLogDebug(bool debug) { }

        public static void initSDK(string appId, string appKey)
        {
            ATBannerAd.Instance = new ATBannerAd();
            ATInterstitialAd.Instance = new ATInterstitialAd();
            ATNativeAd.Instance = new ATNativeAd();
            ATRewardedVideo.Instance = new ATRewardedVideo();
            Debug.Log("[ads] initialised " + appId + ", channel " + s_Channel);
        }

        /// <summary>Loads a placement; returns whether it filled.</summary>
        internal static bool Load(string kind, string placementId, HashSet<string> ready)
        {
            // The result comes back at once, inside the load call, and the listener hears of it
            // before the call returns. The SDK instead loads over the network and calls back
            // later.
            Debug.Log("[ads] load " + kind + " " + placementId + (Fill ? "" : ": no fill"));
            if (Fill)
            {
                ready.Add(placementId);
            }
            return Fill;
        }
    }

    public class ATSize
    {
        public int width, height;
        public ATSize(int width, int height, bool usesPixel) { this.width = width; this.height = height; }
    }

    public static class ATBannerAdLoadingExtra
    {
        public const string kATBannerAdLoadingExtraBannerAdSizeStruct = "banner_ad_size_struct";
        public const string kATBannerAdShowingPisitionBottom = "bottom";
    }

    public class ATBannerAd
    {
        public static ATBannerAd Instance { get; internal set; } = new ATBannerAd();
        readonly HashSet<string> m_Ready = new HashSet<string>();
        ATBannerAdListener m_Listener;

        public void setListener(ATBannerAdListener listener) { m_Listener = listener; }

        public void loadBannerAd(string placementId, Dictionary<string, object> extra)
        {
            var size = (ATSize)extra[ATBannerAdLoadingExtra.kATBannerAdLoadingExtraBannerAdSizeStruct];
            if (ATSDKAPI.Load("banner " + size.width + "x" + size.height, placementId, m_Ready)) m_Listener?.onAdLoad(placementId);
            else m_Listener?.onAdLoadFail(placementId, "-1", "no fill");
        }

        public void showBannerAd(string placementId, string position)
        {
            if (m_Ready.Contains(placementId)) Debug.Log("[ads] banner shown at " + position);
        }

        public void cleanBannerAd(string placementId)
        {
            m_Ready.Remove(placementId);
            Debug.Log("[ads] banner hidden");
        }
    }

    public class ATInterstitialAd
    {
        public static ATInterstitialAd Instance { get; internal set; } = new ATInterstitialAd();
        readonly HashSet<string> m_Ready = new HashSet<string>();
        ATInterstitialAdListener m_Listener;

        public void setListener(ATInterstitialAdListener listener) { m_Listener = listener; }

        public void loadInterstitialAd(string placementId, Dictionary<string, string> extra)
        {
            if (ATSDKAPI.Load("interstitial", placementId, m_Ready)) m_Listener?.onInterstitialAdLoad(placementId);
            else m_Listener?.onInterstitialAdLoadFail(placementId, "-1", "no fill");
        }

        public bool hasInterstitialAdReady(string placementId) { return m_Ready.Contains(placementId); }

        /// <summary>A ready ad shows and is closed right after.</summary>
        public void showInterstitialAd(string placementId)
        {
            if (!m_Ready.Remove(placementId)) return;
            Debug.Log("[ads] interstitial shown");
            m_Listener?.onInterstitialAdShow(placementId, new ATCallbackInfo(placementId));
            // The close callback follows the show immediately, whereas a real interstitial closes
            // only when the user dismisses it.
            m_Listener?.onInterstitialAdClose(placementId, new ATCallbackInfo(placementId));
        }
    }

    public class ATNativeItemProperty
    {
        public int x, y, width, height;

        /// <summary>
        /// The colours and text size are ignored; only the position and size are kept.
        /// </summary>
        public ATNativeItemProperty(int x, int y, int width, int height, string backgroundColor, string textColor, int textSize)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class ATNativeConfig
    {
        public ATNativeItemProperty parentProperty, adLogoProperty, appIconProperty, ctaButtonProperty,
            descProperty, mainImageProperty, titleProperty;
    }

    public class ATNativeAdView
    {
        public ATNativeConfig config;
        public ATNativeAdView(ATNativeConfig config) { this.config = config; }
    }

    public class ATNativeAd
    {
        public static ATNativeAd Instance { get; internal set; } = new ATNativeAd();
        readonly HashSet<string> m_Ready = new HashSet<string>();
        ATNativeAdListener m_Listener;

        public void setListener(ATNativeAdListener listener) { m_Listener = listener; }
        public bool hasAdReady(string placementId) { return m_Ready.Contains(placementId); }
        /// <summary>
        /// This does nothing here; the local extras are dropped.
        /// </summary>
        public void setLocalExtra(string placementId, Dictionary<string, string> localExtra) { }

        public void loadNativeAd(string placementId, Dictionary<string, string> extra)
        {
            if (ATSDKAPI.Load("native", placementId, m_Ready)) m_Listener?.onAdLoaded(placementId);
            else m_Listener?.onAdLoadFail(placementId, "-1", "no fill");
        }

        public void renderAdToScene(string placementId, ATNativeAdView view)
        {
            if (!m_Ready.Remove(placementId)) return;
            var p = view.config.parentProperty;
            Debug.Log("[ads] native ad shown at (" + p.x + ", " + p.y + ") " + p.width + "x" + p.height);
            m_Listener?.onAdImpressed(placementId, new ATCallbackInfo(placementId));
        }

        public void cleanAdView(string placementId, ATNativeAdView view)
        {
            if (view != null) Debug.Log("[ads] native ad removed");
        }
    }

    public class ATRewardedVideo
    {
        public static ATRewardedVideo Instance { get; internal set; } = new ATRewardedVideo();
        readonly HashSet<string> m_Ready = new HashSet<string>();
        ATRewardedVideoListener m_Listener;

        public void setListener(ATRewardedVideoListener listener) { m_Listener = listener; }
        public bool hasAdReady(string placementId) { return m_Ready.Contains(placementId); }

        public void loadVideoAd(string placementId, Dictionary<string, string> extra)
        {
            if (ATSDKAPI.Load("rewarded", placementId, m_Ready)) m_Listener?.onRewardedVideoAdLoaded(placementId);
            else m_Listener?.onRewardedVideoAdLoadFail(placementId, "-1", "no fill");
        }

        /// <summary>A ready ad plays through: start, reward, end, closed.</summary>
        public void showAd(string placementId)
        {
            if (!m_Ready.Remove(placementId)) return;
            var info = new ATCallbackInfo(placementId);
            Debug.Log("[ads] rewarded video played");
            m_Listener?.onRewardedVideoAdPlayStart(placementId, info);
            m_Listener?.onReward(placementId, info);
            m_Listener?.onRewardedVideoAdPlayEnd(placementId, info);
            // Closing always reports the reward as earned, with no user watching, whereas the SDK
            // reports whether the reward was actually earned.
            m_Listener?.onRewardedVideoAdPlayClosed(placementId, true, info);
        }
    }
}
