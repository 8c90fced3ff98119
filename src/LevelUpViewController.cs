/*
 * Shows the level reached while its panel is active: enabling it places a native ad and copies
 * Game.Level into both labels, disabling removes the ad.
 */
using TMPro;
using UnityEngine;

public class LevelUpViewController : MonoBehaviour
{
    public TextMeshProUGUI levelNumber;
    public TextMeshProUGUI levelNumberShadow;

    void OnEnable()
    {
        // The vertical margin: half the screen height minus 50 pixels.
        int yOffset = Mathf.RoundToInt(Screen.height * 0.5f - 50);
        // The horizontal margin centres the ad: half the screen width minus half the scaled ad
        // width.
        Main.ShowNativeAd(new Vector2Int(Mathf.RoundToInt(Screen.width * 0.5f - Main.GetNativeAdWidth() * 0.5f), yOffset));

        levelNumber.text = levelNumberShadow.text = FindObjectOfType<Game>().Level.ToString();
    }

    void OnDisable()
    {
        Main.RemoveNativeAd();
    }

    public void HandleOnClickConfirmBtn()
    {
        if (NativeMethods.CanShowInterstitial("int_level"))
        {
            Main.ShowInterstitialAd();

        }
        FindObjectOfType<GameViewController>().ClosePanel();
    }
}
