/*
 * Runs the red box result panel: on enable it hides the banner, shows the balance and what is left
 * to earn, and places a native ad; on disable it removes that ad and loads the banner again.
 */
using UnityEngine;
using TMPro;

public class RedBoxResultController : MonoBehaviour
{
    public TextMeshProUGUI balanceText;
    public TextMeshProUGUI amountText;
    public TextMeshProUGUI tipText;
    
    void OnEnable()
    {
        Main.HideBanner();
        balanceText.text = Main.Balance.ToString("0.00");
        // The amount left toward 100 is clamped at zero; a balance of 37.5 shows 62.50, and a
        // balance of 120 shows 0.00.
        var amount = Mathf.Max(0, 100 - Main.Balance);
        tipText.text = string.Format("再赚取{0}元即可提现", amount.ToString("0.00"));

        // The ad is centred horizontally; its y is half the screen height plus 0.65 of the ad
        // height, so a 1920-pixel screen with a 200-pixel ad gives 1090.
        var baseY = Mathf.RoundToInt(Screen.height * 0.5f + Main.GetNativeAdHeight() * 0.65f);
        Main.ShowNativeAd(new Vector2Int(Mathf.RoundToInt(Screen.width * 0.5f - Main.GetNativeAdWidth() * 0.5f),
            baseY));
    }

    public void HandleOnClickWithdrawBtn()
    {
        FindObjectOfType<GameViewController>().ClosePanelImmediate();
        FindObjectOfType<GameViewController>().OpenPanel("WithdrawPanel");
    }

    /// <summary>
    /// Pairs with OnEnable so the native ad only lives while this panel is active.
    /// </summary>
    void OnDisable()
    {
        Main.RemoveNativeAd();
        Main.LoadBannerAd();
    }

    public void HandleOnClickCloseBtn()
    {
        FindObjectOfType<GameViewController>().ClosePanel();
    }

    public void SetAmount(float amount)
    {
        amountText.text = amount.ToString("0.00");
    }
    
}
