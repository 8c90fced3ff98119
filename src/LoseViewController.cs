/*
 * Fills the lose panel with the level score and best record each time it is shown; its buttons
 * close the panel and then either reset the game or revive it.
 */
using UnityEngine;
using TMPro;


public class LoseViewController : MonoBehaviour
{
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI scoreShadowText;
    public TextMeshProUGUI bestText;

    public void OnEnable()
    {
        // The same score string goes to both the text and its shadow copy.
        scoreText.text = scoreShadowText.text = FindObjectOfType<Game>().GetLevelScore().ToString();
        bestText.text = "最高记录 " + GameManager.Best.ToString();
    }

    public void HandleOnClickGiveUpBtn()
    {
        FindObjectOfType<GameViewController>().ClosePanel();
        FindObjectOfType<Game>().ResetGame();
    }

    public void HandleOnClickReviveBtn()
    {
        FindObjectOfType<GameViewController>().ClosePanel();
        FindObjectOfType<Game>().Revive();
    }
}
