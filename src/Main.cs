/*
 * Static hub for ads, remote settings and the Android bridge. Init runs before the first scene: it
 * creates a persistent GameObject named Main that carries the instance Handle methods, sets 60
 * fps, subscribes to remote settings and scales the native ad size to the screen. InitAds starts
 * the AnyThink SDK and loads banner, interstitial, native and rewarded ads; each Load method
 * registers its listener once, and the listeners reload or show ads on later callbacks. The Handle
 * methods take string arguments and update static state (balance in cents, red-envelope flags,
 * Game.P1 and Game.P2) and switch GameViewController panels.
 */
using System.Collections.Generic;
using AnyThinkAds.Api;
using AnyThinkAds.ThirdParty.MiniJSON;
using UnityEngine;
using Newtonsoft.Json;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Pixel sizes at a 1080-wide reference, rescaled by Init to the real screen width, e.g. on a
    /// 720-wide screen the factor is 1.5, so 1050 becomes 700 and 600 becomes 400.
    /// </summary>
    static int m_NativeAdWidth = 1050;
    static int m_NativeAdHeight = 600;

    public static int GetNativeAdWidth()
    {
        return m_NativeAdWidth;
    }

    public static int GetNativeAdHeight()
    {
        return m_NativeAdHeight;
    }

    static BannerCallback m_BannerCallback;
    static InterstitalCallback m_InterstitalCallback;
    static ATNativeCallbackListener m_NativeCallbackListener;
    static ATNativeAdView m_NativeAdView;
    static ATCallbackListener m_RewardCallback;
    /// <summary>
    /// Set by ShowRewardAd and read by the rewarded listener to tag impression and reward events;
    /// null means those events are not reported. Each ShowRewardAd call overwrites it, so callbacks
    /// report the most recent key.
    /// </summary>
    static string m_RewardedAdEventKey = null;

    /// <summary>
    /// The listener is created and registered only on the first call and kept in a static field; an
    /// already ready ad ends the call early so no second load is started.
    /// </summary>
    public static void LoadNativeAd()
    {
        if (m_NativeCallbackListener == null)
        {
            m_NativeCallbackListener = new ATNativeCallbackListener();
            ATNativeAd.Instance.setListener(m_NativeCallbackListener);
        }

        if (ATNativeAd.Instance.hasAdReady(k_NativeId)) { return; }

        // The per-network extras carry the scaled width and height and are set before loadNativeAd
        // so the load request uses them.
        var inlocalExtra = new Dictionary<string, string>();
        //best performance only for toutiao
        inlocalExtra.Add("gdtadtype", "3"); //gdt only
        inlocalExtra.Add("gdtad_width", "-1"); //gdt only
        inlocalExtra.Add("gdtad_height", "-1"); //gdt only
        inlocalExtra.Add("tt_image_width", m_NativeAdWidth.ToString());//toutiao only
        inlocalExtra.Add("tt_image_height", m_NativeAdHeight.ToString());//toutiao only

        ATNativeAd.Instance.setLocalExtra(k_NativeId, inlocalExtra);

        var extra = new Dictionary<string, string>();
        ATNativeAd.Instance.loadNativeAd(k_NativeId, extra);
    }

    /// <summary>
    /// margin is the top-left pixel position of the ad container. If no ad is ready a load is
    /// started, but the view is still built and rendered in this call without waiting on it.
    /// </summary>
    public static void ShowNativeAd(Vector2Int margin)
    {
        if (!ATNativeAd.Instance.hasAdReady(k_NativeId))
        {
            LoadNativeAd();
        }

        var config = new ATNativeConfig();
        var color = "#000000";
        var textColor = "#ffffff";

        // Only the container uses the screen-scaled size; the child positions and sizes below are
        // fixed pixel values relative to it.
        config.parentProperty = new ATNativeItemProperty(margin.x, margin.y, m_NativeAdWidth, m_NativeAdHeight, color, textColor, 17);
        config.adLogoProperty = new ATNativeItemProperty(0, 0, 90, 60, color, textColor, 17);
        config.appIconProperty = new ATNativeItemProperty(0, 100, 180, 150, color, textColor, 17);
        config.ctaButtonProperty = new ATNativeItemProperty(0, 450, 900, 150, "#ff21bcab", "#ffffff", 17);
        config.descProperty = new ATNativeItemProperty(180, 300, 700, 140, color, "#ffffff", 10);
        config.mainImageProperty = new ATNativeItemProperty(180, 20, 700, 290, color, textColor, 17);
        config.titleProperty = new ATNativeItemProperty(0, 300, 180, 150, color, textColor, 12);

        m_NativeAdView = new ATNativeAdView(config);
        ATNativeAd.Instance.renderAdToScene(k_NativeId, m_NativeAdView);
    }

    /// <summary>
    /// Removes the current view and preloads the next ad right away, so the next ShowNativeAd can
    /// find one ready.
    /// </summary>
    public static void RemoveNativeAd()
    {
        ATNativeAd.Instance.cleanAdView(k_NativeId, m_NativeAdView);
        LoadNativeAd();
    }

    public static void LoadBannerAd()
    {
        if (m_BannerCallback == null)
        {
            m_BannerCallback = new BannerCallback();
            ATBannerAd.Instance.setListener(m_BannerCallback);
        }

        // A 160-pixel height at the 1080 reference is scaled to the screen, e.g. 720 wide gives
        // 160 / 1.5 = 106.67, rounded to 107.
        float height = 160;
        int referenceWidth = 1080;
        float scaleFactor = referenceWidth / (float)Screen.width;
        height /= scaleFactor;

        var adSize = new ATSize(Screen.width, Mathf.RoundToInt(height), true);

        var map = new Dictionary<string, object>();
        map.Add(ATBannerAdLoadingExtra.kATBannerAdLoadingExtraBannerAdSizeStruct, adSize);
        ATBannerAd.Instance.loadBannerAd(k_BannerId, map);



    }

    /// <summary>
    /// Called from BannerCallback.onAdLoad, so each loaded banner is shown at once at the bottom.
    /// </summary>
    public static void ShowBanner()
    {
        ATBannerAd.Instance.showBannerAd(k_BannerId, ATBannerAdLoadingExtra.kATBannerAdShowingPisitionBottom);
    }

    public static void HideBanner()
    {
        ATBannerAd.Instance.cleanBannerAd(k_BannerId);
    }

    public static void LoadInterstitialAd()
    {
        if (m_InterstitalCallback == null)
        {
            m_InterstitalCallback = new InterstitalCallback();
            ATInterstitialAd.Instance.setListener(m_InterstitalCallback);
        }

        var extra = new Dictionary<string, string>();

        ATInterstitialAd.Instance.loadInterstitialAd(k_InterstitalId, extra);
    }

    /// <summary>
    /// Shows first, then starts a new load if nothing is left ready; onInterstitialAdClose also
    /// reloads.
    /// </summary>
    public static void ShowInterstitialAd()
    {
        ATInterstitialAd.Instance.showInterstitialAd(k_InterstitalId);
        if (!ATInterstitialAd.Instance.hasInterstitialAdReady(k_InterstitalId))
        {
            LoadInterstitialAd();
        }
    }

    public static bool IsGameSDKInitialized { get; private set; }
    public static bool IsRedEnvelopeEnabled { get; private set; }
    public static bool IsDirectOpenRedbox { get; private set; }
    /// <summary>
    /// m_Balance holds cents, e.g. 250 reads as 2.5.
    /// </summary>
    public static float Balance { get { return m_Balance / 100.0f; } }

    /// <summary>
    /// BeforeSceneLoad runs this before the first scene loads, so Main exists and the ad sizes are
    /// scaled before any view asks for them.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Init()
    {
        new GameObject(nameof(Main)).AddComponent<Main>();

        Application.targetFrameRate = 60;

        RemoteSettings.Completed += HandleRemoteSettings;
        // Updated passes no arguments, so HandleRemoteSettings is called with fixed values, which
        // it does not read.
        RemoteSettings.Updated += () => { HandleRemoteSettings(false, false, 0); };

        int referenceWidth = 1080;
        float scaleFactor = referenceWidth / (float)Screen.width;
        m_NativeAdWidth = Mathf.RoundToInt(m_NativeAdWidth / scaleFactor);
        m_NativeAdHeight = Mathf.RoundToInt(m_NativeAdHeight / scaleFactor);
    }

    const string k_BannerId = "YOUR_BANNER_PLACEMENT_ID";
    const string k_InterstitalId = "YOUR_INTERSTITIAL_PLACEMENT_ID";
    const string k_NativeId = "YOUR_NATIVE_PLACEMENT_ID";
    const string k_RewardId = "YOUR_REWARDED_PLACEMENT_ID";
    const string k_ToponAppKey = "YOUR_TOPON_APP_KEY";
    const string k_ToponAppId = "YOUR_TOPON_APP_ID";

    /// <summary>
    /// The channel is set and the SDK initialised before the four loads; each Load call also
    /// registers its own listener.
    /// </summary>
    public static void InitAds()
    {
        ATSDKAPI.setChannel("toutiao");
        ATSDKAPI.setLogDebug(false);
        ATSDKAPI.initSDK(k_ToponAppId, k_ToponAppKey);

        LoadBannerAd();
        LoadInterstitialAd();
        LoadNativeAd();
        LoadRewardAd();
    }

    void Awake()
    {
        // Keeps the object, and with it the Handle methods, alive across scene loads.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Rewarded-video listener; beyond logging, only play start, reward, play end and play failure
    /// act.
    /// </summary>
    class ATCallbackListener : ATRewardedVideoListener
    {

        public void onRewardedVideoAdLoaded(string placementId)
        {
            Debug.Log("Developer onRewardedVideoAdLoaded------");
        }

        public void onRewardedVideoAdLoadFail(string placementId, string code, string message)
        {
            Debug.Log("Developer onRewardedVideoAdLoadFail------:code" + code + "--message:" + message);
        }

        public void onRewardedVideoAdPlayStart(string placementId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer onRewardedVideoAdPlayStart------");

            if (m_RewardedAdEventKey != null)
            {
                NativeMethods.RewardedEvent("onRewardedAdImpression", m_RewardedAdEventKey);
            }
        }

        /// <summary>
        /// Every reward opens a red envelope with the in-game placement, whatever event key the ad
        /// was shown with.
        /// </summary>
        public void onReward(string placementId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer onReward------");

            // ここで報酬
            NativeMethods.OpenRedEnvelope("red_ingame");

            if (m_RewardedAdEventKey != null)
            {
                NativeMethods.RewardedEvent("onRewardedAdReward", m_RewardedAdEventKey);
            }
        }

        public void onRewardedVideoAdPlayEnd(string placementId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer onRewardedVideoAdPlayEnd------");
            // Reloads once playback ends so the next request can find an ad ready.
            Main.LoadRewardAd();
        }

        public void onRewardedVideoAdPlayFail(string placementId, string code, string message)
        {
            Debug.Log("Developer onRewardedVideoAdPlayFail------code:" + code + "---message:" + message);
            NativeMethods.Event("ads_rewardedtotal_fail");
        }

        public void onRewardedVideoAdPlayClosed(string placementId, bool isReward, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer onRewardedVideoAdPlayClosed------isReward:" + isReward.ToString());
        }

        public void onRewardedVideoAdPlayClicked(string placementId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer onRewardVideoAdPlayClicked------");
        }
    }

    public static void LoadRewardAd()
    {
        if (m_RewardCallback == null)
        {
            m_RewardCallback = new ATCallbackListener();
            ATRewardedVideo.Instance.setListener(m_RewardCallback);
        }
        var extra = new Dictionary<string, string>();
        ATRewardedVideo.Instance.loadVideoAd(k_RewardId, extra);
    }

    public static void ShowRewardAd(string eventKey = null)
    {
        // Stored before the readiness check, so it is kept even when no ad shows.
        m_RewardedAdEventKey = eventKey;

        // Checked before showAd, so a missing ad produces the notice and a reload rather than a
        // silent no-op.
        if (!ATRewardedVideo.Instance.hasAdReady(k_RewardId))
        {
            // 広告が準備できていないのでロード
            NativeMethods.Alter("广告尚未加载成功，请稍后重试");
            LoadRewardAd();
            return;
        }
        ATRewardedVideo.Instance.showAd(k_RewardId);
    }


    /// <summary>
    /// Banner listener; beyond logging, only onAdLoad acts, by showing the banner.
    /// </summary>
    class BannerCallback : ATBannerAdListener
    {
        public void onAdAutoRefreshFail(string unitId, string code, string message)
        {
            Debug.Log("Developer callback onAdAutoRefreshFail : " + unitId + "--code:" + code + "--msg:" + message);
        }

        public void onAdLoadFail(string unitId, string code, string message)
        {
            Debug.Log("Developer callback onAdLoadFail : : " + unitId + "--code:" + code + "--msg:" + message);
        }

        public void onAdAutoRefresh(string unitId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer callback onAdAutoRefresh :" + unitId + "->" + Json.Serialize(callbackInfo.toDictionary()));
        }

        public void onAdClick(string unitId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer callback onAdClick :" + unitId + "->" + Json.Serialize(callbackInfo.toDictionary()));
        }

        public void onAdClose(string unitId)
        {
            Debug.Log("Developer callback onAdClose :" + unitId);
        }

        public void onAdCloseButtonTapped(string unitId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer callback onAdCloseButtonTapped :" + unitId + "->" + Json.Serialize(callbackInfo.toDictionary()));
        }

        public void onAdImpress(string unitId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer callback onAdImpress :" + unitId + "->" + Json.Serialize(callbackInfo.toDictionary()));
        }

        public void onAdLoad(string unitId)
        {
            Debug.Log("Developer callback onAdLoad :" + unitId);
            Main.ShowBanner();
        }
    }

    /// <summary>
    /// Interstitial listener; closing reloads the next ad and each show reports an event.
    /// </summary>
    class InterstitalCallback : ATInterstitialAdListener
    {

        public void onInterstitialAdFailedToShow(string unitId)
        {
            Debug.Log("Developer callback onInterstitialAdFailedToShow :" + unitId);
        }

        public void onInterstitialAdLoadFail(string unitId, string code, string message)
        {
            Debug.Log("Developer callback onInterstitialAdLoadFail :" + unitId + "--code:" + code + "--msg:" + message);
        }

        public void onInterstitialAdClick(string unitId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer callback onInterstitialAdClick :" + unitId + "->" + Json.Serialize(callbackInfo.toDictionary()));
        }

        public void onInterstitialAdClose(string unitId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer callback onInterstitialAdClose :" + unitId + "->" + Json.Serialize(callbackInfo.toDictionary()));
            Main.LoadInterstitialAd();
        }

        public void onInterstitialAdEndPlayingVideo(string unitId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer callback onInterstitialAdEndPlayingVideo :" + unitId + "->" + Json.Serialize(callbackInfo.toDictionary()));
        }

        public void onInterstitialAdFailedToPlayVideo(string unitId, string code, string message)
        {
            Debug.Log("Developer callback onInterstitialAdFailedToPlayVideo :" + unitId + "--code:" + code + "--msg:" + message);
        }

        public void onInterstitialAdLoad(string unitId)
        {
            Debug.Log("Developer callback onInterstitialAdLoad :" + unitId);

        }

        public void onInterstitialAdShow(string unitId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer callback onInterstitialAdShow :" + unitId + "->" + Json.Serialize(callbackInfo.toDictionary()));

            NativeMethods.Event("ads_interstitialtotal_shown");
        }

        public void onInterstitialAdStartPlayingVideo(string unitId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer callback onInterstitialAdStartPlayingVideo :" + unitId + "->" + Json.Serialize(callbackInfo.toDictionary()));
        }
    }

    /// <summary>
    /// Native ad listener that only logs; reloading is done by RemoveNativeAd.
    /// </summary>
    class ATNativeCallbackListener : ATNativeAdListener
    {

        public void onAdLoaded(string placementId)
        {
            Debug.Log("Developer onAdLoaded------:" + placementId);
        }

        public void onAdLoadFail(string placementId, string code, string message)
        {
            Debug.Log("Developer onAdLoadFail------:" + placementId + "--code:" + code + "--msg:" + message);
        }

        public void onAdImpressed(string placementId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer onAdImpressed------:" + placementId);
        }

        public void onAdClicked(string placementId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer onAdClicked------:" + placementId);
        }

        public void onAdVideoStart(string placementId)
        {
            Debug.Log("Developer onAdVideoStart------:" + placementId);
        }

        public void onAdVideoEnd(string placementId)
        {
            Debug.Log("Developer onAdVideoEnd------:" + placementId);
        }

        public void onAdVideoProgress(string placementId, int progress)
        {
            Debug.Log("Developer onAdVideoProgress------:" + placementId);
        }

        public void onAdCloseButtonClicked(string placementId, ATCallbackInfo callbackInfo)
        {
            Debug.Log("Developer onAdCloseButtonClicked------:" + placementId);
        }
    }

    /// <summary>
    /// Reads the integer key "halt"; when it is 1, the GameObject holding Game is destroyed. If no
    /// Game is in the scene, FindObjectOfType returns null and the access throws.
    /// </summary>
    private static void HandleRemoteSettings(bool arg1, bool arg2, int arg3)
    {
        int halt = RemoteSettings.GetInt("halt");
        Debug.Log("Remote Setting: " + halt);
        if (halt == 1)
        {
            Destroy(FindObjectOfType<Game>().gameObject);
        }
    }

    /// <summary>
    /// Marks the SDK ready, then starts the login.
    /// </summary>
    public void HandleOnGameSdkInitialized(string arg)
    {
        Debug.Log("GameSDK Initialized");
        IsGameSDKInitialized = true;

        NativeMethods.Login();
    }

    /// <summary>
    /// The balance string is parsed as cents; the text is refreshed only when a GameViewController
    /// is found.
    /// </summary>
    public void HandleOnUserLoggedInWithRedEnvelopeEnabled(string balance)
    {
        Debug.Log("User logged in with RedEnvelope enabled, balance: " + balance);
        IsRedEnvelopeEnabled = true;
        m_Balance = float.Parse(balance);

        if (FindObjectOfType<GameViewController>())
        {
            FindObjectOfType<GameViewController>().UpdateBalanceText();
        }
    }

    /// <summary>
    /// IsDirectOpenRedbox decides whether the envelope opens at once or after a rewarded ad, whose
    /// onReward then opens it.
    /// </summary>
    public static void HandleOnClickOpenRedBox()
    {
        if (IsDirectOpenRedbox)
        {
            NativeMethods.OpenRedEnvelope("red_ingame");
        }
        else
        {
            ShowRewardAd("red_ingame");
        }
    }

    public static void HandleOnClickCloseRedBox()
    {
        FindObjectOfType<Game>().SetP2();
    }

    public void HandleOnRedEnvelopeReady(string isDirectOpen)
    {
        Debug.Log("HandleOnRedEnvelopeReady isDirectOpen: " + isDirectOpen);
        // Only "1" means direct opening; any other value gives false. The panel is not opened if
        // another panel is already open.
        IsDirectOpenRedbox = isDirectOpen == "1";
        FindObjectOfType<GameViewController>().OpenPanel("RedBoxPanel");
    }

    /// <summary>
    /// The gain is the cents difference in display units, e.g. old 1000 and new 1250 give 2.5. The
    /// panel is closed immediately before OpenPanel, because OpenPanel ignores requests while a
    /// panel is set; GetCurrentPanel then returns the result panel for SetAmount.
    /// </summary>
    public void HandleOnOpenRedEnvelopeSuccess(string balance)
    {
        var newBalance = float.Parse(balance);
        float amount = (newBalance - m_Balance) / 100.0f;

        m_Balance = newBalance;
        FindObjectOfType<GameViewController>().UpdateBalanceText();

        FindObjectOfType<GameViewController>().ClosePanelImmediate();
        FindObjectOfType<GameViewController>().OpenPanel("RedBoxResultPanel");
        FindObjectOfType<GameViewController>().GetCurrentPanel().GetComponent<RedBoxResultController>().SetAmount(amount);
        FindObjectOfType<Game>().ResetCombineCount();
    }

    public void HandleOnWithdrawSuccess(string arg)
    {
        
    }

    public void HandleOnWithdrawFailed(string arg)
    {
        
    }

    public void HandleOnOpenRedEnvelopeFailed(string arg)
    {
        
    }

    /// <summary>
    /// Balance in cents as received; 0 until the login callback sets it.
    /// </summary>
    static float m_Balance;

    /// <summary>
    /// P1 and P2 arrive as JSON number arrays, e.g. "[0.1,0.2]" becomes a double[] of length 2.
    /// </summary>
    public void HandleP1Json(string json)
    {
        Game.P1 = JsonConvert.DeserializeObject<double[]>(json);
        Debug.Log("P1 " + json);
    }

    public void HandleP2Json(string json)
    {
        Game.P2 = JsonConvert.DeserializeObject<double[]>(json);
        Debug.Log("P2 " + json);
    }
}
