/*
 * Shows a switch as on, at full opacity with its colour image visible, or off, at 30% opacity with
 * the image hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchBtn : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public Image colorImage;

    public void On()
    {
        canvasGroup.alpha = 1;
        colorImage.enabled = true;
    }
    
    public void Off()
    {
        canvasGroup.alpha = 0.3f;
        colorImage.enabled =false;
    }
}
