/*
 * Drives the in-game HUD. It writes score, best score, balance, level and item counts into
 * TextMeshPro fields, and sizes a progress bar from experience. Through m_CurrentPanel it allows
 * at most one panel from the panels list to be open at a time. Button handlers open named panels
 * or spend power-up items, and request a rewarded ad through Main.ShowRewardAd when a count is
 * zero. Update counts frames and, past a randomly chosen threshold, shows the scroller with a
 * message around a random user name, then picks a new threshold. Main and LevelUpViewController
 * reach this component with FindObjectOfType.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GameViewController : ViewController
{
    [Header("Panels")]
    public List<GameObject> panels;

    [Header("Fields")]
    public TextMeshProUGUI bestScoreText;
    public TextMeshProUGUI balanceText;

    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI scoreTextOutline;

    public TextMeshProUGUI levelText;
    public TextMeshProUGUI totalScoreText;

    public TextMeshProUGUI colorfulBallAmountText;
    public TextMeshProUGUI hammerAmountText;

    public RectTransform fullFillRectTransform;
    public RectTransform fullFillBar;


    public GameObject scroller;

    /// <summary>
    /// Hides the scroller and seeds the first threshold before any Update runs, so the frame
    /// counter is compared against a real value rather than 0, which would trigger the scroller on
    /// the first frame.
    /// </summary>
    void Awake()
    {
        scroller.SetActive(false);
        RandomNextScrollerTriggerTime();

        UpdateBalanceText();
    }

    void RandomNextScrollerTriggerTime()
    {
        // The int overload of Random.Range excludes the upper bound, so the threshold is 1200 to
        // 2099 frames, about 20 to 35 seconds at the 60 fps set in Main.Init.
        m_TriggerScrollerThreshold = Random.Range(20 * 60, 35 * 60);
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// The one open panel, or null when none is open; OpenPanel acts only while this is null, so a
    /// second open request is ignored until the current panel is closed.
    /// </summary>
    GameObject m_CurrentPanel;
    int m_FrameCount = 0;
    int m_TriggerScrollerThreshold = 0;

    /// <summary>
    /// name must equal a GameObject name in panels; if none matches, Find returns null and reading
    /// .gameObject throws.
    /// </summary>
    public void OpenPanel(string name)
    {
        if (m_CurrentPanel == null)
        {
            m_CurrentPanel = panels.Find((obj) => obj.name == name).gameObject;
            m_CurrentPanel.SetActive(true);
        }
    }

    public GameObject GetCurrentPanel()
    {
        return m_CurrentPanel;
    }

    public bool IsPanelOpened
    {
        get
        {
            return m_CurrentPanel != null;
        }
    }

    public void ClosePanel()
    {
        if (m_CurrentPanel != null)
        {
            m_CurrentPanel.SetActive(false);
            // The reference is cleared about one frame later rather than now, so IsPanelOpened
            // stays true and OpenPanel keeps refusing during that short window after the panel is
            // hidden.
            Invoke("SetCurrentPanelNull", 0.016f);
        }
    }

    /// <summary>
    /// Clears the reference at once, so an OpenPanel call straight after succeeds;
    /// Main.HandleOnOpenRedEnvelopeSuccess relies on this to swap directly to the result panel.
    /// </summary>
    public void ClosePanelImmediate()
    {
        if (m_CurrentPanel != null)
        {
            m_CurrentPanel.SetActive(false);
            m_CurrentPanel = null;
        }
    }

    void SetCurrentPanelNull()
    {
        m_CurrentPanel = null;
    }

    public void UpdateTotalScore()
    {
        totalScoreText.text = "累积 " + GameManager.Score;
    }

    public void UpdateScore(int score, int exp)
    {
        // The bar's right edge is pulled in by the empty share of the container width, e.g. exp 30
        // with k_LevelUpScore 100 and a 500-wide container gives emptyFraction 0.7, width 350 and
        // offsetMax.x -350.
        float emptyFraction = 1f - exp / (float)Game.k_LevelUpScore;
        scoreText.text = "当前分数 " + score;
        scoreTextOutline.text = scoreText.text;
        float width = Mathf.Abs(emptyFraction * fullFillRectTransform.rect.width);
        Vector2 destOffsetMax = new Vector2(-width, fullFillBar.offsetMax.y);

        fullFillBar.offsetMax = destOffsetMax;
    }

    public void UpdateBestScoreText()
    {
        bestScoreText.text = "最高 " + GameManager.Best;
    }

    public void UpdateBalanceText()
    {
        // Main.Balance is already divided by 100 and is shown with two decimals, e.g. a stored
        // 1234 shows as 12.34.
        balanceText.text = "￥" + Main.Balance.ToString("0.00");
    }

    public void UpdateLevelText(int level)
    {
        levelText.text = level + "<size=22>级</size>";
    }

    public void HandleOnClickWithdraw()
    {
        OpenPanel("WithdrawPanel");
    }

    public void HandleOnClickRefresh()
    {
        OpenPanel("RestartPanel");
    }

    public void HandleOnClickSetup()
    {
        OpenPanel("SetupPanel");
    }


    /// <summary>
    /// Sets Game.IgnoreTap before anything else. With no balls, the count is raised by one and a
    /// rewarded ad is requested, and the count rises whether or not the ad can show; otherwise one
    /// ball is spent and the next ball becomes a colour ball.
    /// </summary>
    public void HandleOnClickColorfulBall()
    {
        Game.IgnoreTap = true;
        if (GameManager.ColorfulBallAmount == 0)
        {
            GameManager.ColorfulBallAmount++;
            Main.ShowRewardAd("item_ball");
        }
        else
        {
            GameManager.ColorfulBallAmount--;
            FindObjectOfType<Game>().SetNextBallColorBall();
        }

        UpdateItemAmounts();
    }

    /// <summary>
    /// Same zero-count path as the colourful ball; on the non-zero path only Game.UseHammer is
    /// called, and this method leaves HammerAmount as it is.
    /// </summary>
    public void HandleOnClickHammer()
    {
        Game.IgnoreTap = true;
        if (GameManager.HammerAmount == 0)
        {
            GameManager.HammerAmount++;
            Main.ShowRewardAd("itme_hammer");
        }
        else
        {
            FindObjectOfType<Game>().UseHammer();
        }

        UpdateItemAmounts();
    }

    public void UpdateItemAmounts()
    {
        colorfulBallAmountText.text = GameManager.ColorfulBallAmount.ToString();
        hammerAmountText.text = GameManager.HammerAmount.ToString();
    }

    void Update()
    {
        // Counts frames, not seconds, so the real interval between scroller messages follows the
        // frame rate.
        m_FrameCount++;
        if (m_FrameCount > m_TriggerScrollerThreshold)
        {
            m_FrameCount = 0;

            scroller.SetActive(true);

            string name = Utils.GetRandomUserName();
            // Rich-text colour tags highlight the name and the amount.
            string message = $"恭喜<color=#90ceff>{name}</color>用户成功提现<color=#ffc300>100</color>元";
            scroller.GetComponentInChildren<TextMeshProUGUI>().text = message;

            RandomNextScrollerTriggerTime();
        }
    }
}
