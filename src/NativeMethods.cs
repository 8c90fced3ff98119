/*
 * Thin static wrappers over Android Java classes through AndroidJavaClass: every call creates a
 * new class handle and invokes a static Java method by name with its arguments. Event reporting
 * goes to one Java class; the red-envelope, login, alert, withdraw and interstitial checks go to
 * another. AndroidJavaClass needs the Android runtime, so these calls work only in an Android
 * player.
 */
using UnityEngine;

public class NativeMethods : MonoBehaviour
{
    /// <summary>
    /// methodName names the Java static method, so the caller picks which event method runs;
    /// RewardedEvent does the same with a different log prefix.
    /// </summary>
    public static void LevelEvent(string methodName, string key)
    {
        Debug.Log("LevelEvent: " + methodName + ", " + key);
        AndroidJavaClass cls = new AndroidJavaClass("com.yoloogames.gaming.YolooEvents");
        cls.CallStatic(methodName, key);
    }

    public static void RewardedEvent(string methodName, string key)
    {
        Debug.Log("RewardedEvent: " + methodName + ", " + key);
        AndroidJavaClass cls = new AndroidJavaClass("com.yoloogames.gaming.YolooEvents");
        cls.CallStatic(methodName, key);
    }

    public static void RedBoxEvent(string methodName)
    {
        Debug.Log("Call RedEnvelopeEvents: " + methodName);
        AndroidJavaClass cls = new AndroidJavaClass("com.yoloogames.gaming.toolbox.RedEnvelopeEvents");
        cls.CallStatic(methodName);
    }

    public static void Event(string key)
    {
        Debug.Log("Report Event: " + key);
        AndroidJavaClass cls = new AndroidJavaClass("com.yoloogames.gaming.YolooEvents");
        cls.CallStatic("onEvent", key);
    }

    public static bool CanShowInterstitial(string placement)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.gardevia.Functions");
        // CallStatic<bool> returns the Java result; LevelUpViewController uses it to decide
        // whether to show an interstitial.
        bool result = cls.CallStatic<bool>("CanShowInterstitial", placement);
        Debug.Log("CanShowInterstitial: " + result);
        return result;
    }

    public static void Login()
    {
        Debug.Log("Login");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The current Unity activity is read from UnityPlayer and passed to the Java Login method.
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass cls = new AndroidJavaClass("com.gardevia.Functions");
        cls.CallStatic("Login", currentActivity);
    }

    public static void Alter(string text)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.gardevia.Functions");
        cls.CallStatic("Alter", text);
    }

    public static void ClaimRedEnvelope(string placement, int level, string desc)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.gardevia.Functions");
        cls.CallStatic("ClaimRedEnvelope", placement, level, desc);
    }

    public static void OpenRedEnvelope(string placement)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.gardevia.Functions");
        cls.CallStatic("OpenRedEnvelope", placement);
    }

    public static void Withdraw(int amount, string realname, string placement = "red_ingame")
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.gardevia.Functions");
        // Arguments go to Java as placement, amount, realname, which differs from the C# parameter
        // order.
        cls.CallStatic("Withdraw", placement, amount, realname);
    }
}
