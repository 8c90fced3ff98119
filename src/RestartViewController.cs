/*
 * A restart prompt that shows the level score and best record; confirming shows an interstitial,
 * resets the game and closes the panel, while close only dismisses it.
 */
using UnityEngine;
using TMPro;

public class RestartViewController : MonoBehaviour
{
    
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI scoreShadowText;
    public TextMeshProUGUI bestText;
    
    public void OnEnable()
    {
        scoreText.text = scoreShadowText.text = FindObjectOfType<Game>().GetLevelScore().ToString();
        bestText.text = "最高记录 " + GameManager.Best.ToString();
    }
    
    public void HandleOnClickCloseBtn()
    {
        FindObjectOfType<GameViewController>().ClosePanel();
    }

    public void HandleOnClickConfirmBtn()
    {
        // The ad call comes before the reset and close calls.
        Main.ShowInterstitialAd();
        FindObjectOfType<Game>().ResetGame();
        FindObjectOfType<GameViewController>().ClosePanel();
    }
}
