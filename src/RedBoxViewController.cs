/*
 * Drives the red box open page: on enable the close button stays hidden for two seconds, a native
 * ad is loaded and a shown event is sent; open and close clicks report to Main, and every second
 * close may show an interstitial.
 */
using UnityEngine;

public class RedBoxViewController : MonoBehaviour
{
    public GameObject closeBtn;
    
    /// <summary>
    /// Persists across enables and goes back to zero on each second close.
    /// </summary>
    private int m_CloseCount;

    void OnEnable()
    {
        closeBtn.SetActive(false);
        Invoke("EnableCloseBtn", 2);
        Main.LoadNativeAd();
        NativeMethods.RedBoxEvent("onOpenPageShown");
    }

    void OnDisable()
    {
        // Drops a pending EnableCloseBtn so it cannot fire after the panel is hidden.
        CancelInvoke();
    }

    void EnableCloseBtn()
    {
        closeBtn.SetActive(true);
    }

    public void HandleOnClickOpenRedBox()
    {
        NativeMethods.RedBoxEvent("onOpenPageClicked");
        Main.HandleOnClickOpenRedBox();
    }

    public void HandleOnClickCloseRedBox()
    {
        FindObjectOfType<World>().EnableFloatBall();
        Main.HandleOnClickCloseRedBox();
        FindObjectOfType<GameViewController>().ClosePanel();

        m_CloseCount++;
        if (m_CloseCount == 2)
        {
            m_CloseCount = 0;
            
            // The interstitial only appears when the native side allows this placement.
            if (NativeMethods.CanShowInterstitial("int_red"))
            {
                Main.ShowInterstitialAd();
            }
        }
    }
    
    
}
