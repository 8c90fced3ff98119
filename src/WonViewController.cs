/*
 * A won panel that shows the level score and best record, and places a native ad while it is
 * visible, removing it when hidden.
 */
using UnityEngine;
using TMPro;

public class WonViewController : MonoBehaviour
{
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI scoreShadowText;
    public TextMeshProUGUI bestText;

    public void OnEnable()
    {
        scoreText.text = scoreShadowText.text = FindObjectOfType<Game>().GetLevelScore().ToString();
        bestText.text = "最高记录 " + GameManager.Best.ToString();

        // The ad is centred horizontally with y at half the screen height minus 50; a 1920-pixel
        // screen gives 910.
        var baseY = Mathf.RoundToInt(Screen.height * 0.5f - 50);
        Main.ShowNativeAd(new Vector2Int(Mathf.RoundToInt(Screen.width * 0.5f - Main.GetNativeAdWidth() * 0.5f),
            baseY));
    }

    void OnDisable()
    {
        Main.RemoveNativeAd();
    }

    public void HandleOnClickConfirmBtn()
    {
        FindObjectOfType<GameViewController>().ClosePanel();
    }
}
