/*
 * Shows a tappable bubble that hides itself after 20 seconds; a tap hides it at once, asks for a
 * reward ad and reports the tap natively.
 */
using UnityEngine;

public class FloatBall : MonoBehaviour
{
    private void OnEnable()
    {
        CancelInvoke();
        Invoke("AutoHide", 20f);
    }

    private void AutoHide()
    {
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        CancelInvoke();
    }

    void OnMouseUpAsButton()
    {
        gameObject.SetActive(false);
        Main.ShowRewardAd(null);
        NativeMethods.RedBoxEvent("onBubbleClicked");
    }
}
