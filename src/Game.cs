/*
 * Runs one round of a merge game: the held ball slides sideways with drag input and drops on
 * release, two touching balls merge into one of double value, and each merge adds score and may
 * pass the level or roll for a reward prompt. Input arrives through InputController callbacks
 * hooked in Awake, so Awake must run before any touch is handled. Level, score totals and item
 * counts persist through PlayerPrefs via Level and GameManager. The goal value, experience and
 * merge counts live only in this instance. Open panels block both input and the reward roll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour
{
    public const int k_LevelUpScore = 400;

    /// <summary>
    /// Chance tables in percent, indexed by merge count minus one since the last reset, with the
    /// last entry covering every later merge; P2 applies after SetP2, P1 otherwise.
    /// </summary>
    public static double[] P1 = new double[] {0,0,10,30,100};

    public static double[] P2 = new double[] { 0, 0, 0, 10, 20, 50, 100 };

    /// <summary>
    /// When set, the next release is swallowed and the flag is cleared.
    /// </summary>
    public static bool IgnoreTap;

    public GameObject ballPrefab;
    public Transform worldNode;
    public Ball currentBall;
    public GameObject line;

    private InputController m_InputController;
    private AudioSource m_AudioSource;

    private GameSettings m_GameSettings;
    private GameViewController m_GameViewController;

    private Ball m_GoalBall;
    private Coroutine m_CombineCoroutine;
    private Coroutine m_ComboCoroutine;

    /// <summary>
    /// Value a merge must reach to pass the level; it doubles on each pass and ResetGame puts it
    /// back to 128.
    /// </summary>
    private int m_Goal = 128;
    /// <summary>
    /// Experience toward the next level, zeroed on each level-up at k_LevelUpScore.
    /// </summary>
    private int m_Exp;
    private int m_Score;
    private int m_LevelScore;
    /// <summary>
    /// Merges in a streak; each merge restarts a 1.5 second timer that zeroes it.
    /// </summary>
    private int m_Combo;
    /// <summary>
    /// Merges since the last ResetCombineCount, SetP2 or ResetGame; this selects the entry in the
    /// chance tables.
    /// </summary>
    private int m_Combines;
    private int m_Level;
    private int m_RedEnvelopeThreshold;
    private bool m_IsP2;

    public bool autoPlay;

    public int GetScore()
    {
        return m_Score;
    }
    public int GetLevelScore()
    {
        return m_LevelScore;
    }
    public int Level
    {
        get
        {
            // An unset key reads as 0, so it is written as 1 and the first level is 1.
            if(PlayerPrefs.GetInt("Level") == 0)
            {
                Level = 1;
            }
            return PlayerPrefs.GetInt("Level");
        }
        set
        {
            PlayerPrefs.SetInt("Level", value);
        }
    }

    public static bool IsUsingHammer { get; private set; }

    private void Awake()
    {
        m_InputController = this.gameObject.AddComponent<InputController>();
        m_InputController.OnTouchMove += HandleOnTouchMove;
        m_InputController.OnTouchEnd += HandleOnTouchEnd;

        m_AudioSource = GetComponent<AudioSource>();
        m_GameSettings = GetComponent<GameSettings>();
        m_GameViewController = GameObject.FindObjectOfType<GameViewController>();
    }

    private void Start()
    {
        UpdateRedEnvelopeThreshold();
        UpdateUIInfos();

        // The scene-placed ball is set up here; later held balls come from SpawnNextBall.
        currentBall.Init(0, false);
        SpawnGoalBall();

        NativeMethods.LevelEvent("onLevelStart", this.m_Goal.ToString());
    }

    public void ResetGame()
    {
        // Level and the stored totals in GameManager are left as they are; only the round's own
        // counters restart.
        m_Score = 0;
        m_Combines = 0;
        m_Exp = 0;
        m_Goal = 128;
        m_LevelScore = 0;

        UpdateRedEnvelopeThreshold();
        UpdateUIInfos();

        // Every ball goes, including the held and goal balls, so currentBall is cleared and
        // SpawnNextBall makes a fresh one.
        foreach (var ball in FindObjectsOfType<Ball>())
        {
            Destroy(ball.gameObject);
        }
        currentBall = null;
        SpawnNextBall();
        SpawnGoalBall();

        NativeMethods.LevelEvent("onLevelStart", this.m_Goal.ToString());
    }

    public void SetNextBallColorBall()
    {
        currentBall.ChangeToColorfulBall();
    }

    public void UseHammer()
    {
        IsUsingHammer = true;

        FindObjectOfType<World>().EnableHammer();
        // Hammer mode lapses after 10 seconds unless BreakBallByHammer ends it first.
        this.Invoke("CancelHammer", 10);
    }

    private void CancelHammer()
    {
        IsUsingHammer = false;
        FindObjectOfType<World>().DisableHammer();
    }

    public void BreakBallByHammer(Ball ball)
    {
        IsUsingHammer = false;
        PlayCombineEffect(ball.transform);
        Destroy(ball.gameObject);

        GameManager.HammerAmount--;
        m_GameViewController.UpdateItemAmounts();

        FindObjectOfType<World>().DisableHammer();
        // Drops the pending CancelHammer call; this cancels every Invoke on this behaviour.
        this.CancelInvoke();
    }

    public void SpawnNextBall()
    {
        // Only one held ball exists at a time, so a call while a ball is held does nothing.
        if(currentBall == null)
        {
            currentBall = NewBall();
            currentBall.Init(0, false);
            currentBall.name = "CurrentBall";
            // The held ball has no collision until released and is moved 1 unit toward negative z;
            // the guide line sits 2.5 units the other way along z.
            currentBall.GetComponentInChildren<Collider>().enabled = false;
            var pos = currentBall.transform.position;
            pos.z += -1f;
            currentBall.transform.position = pos;
            line.gameObject.SetActive(true);
            line.transform.position = currentBall.transform.position + new Vector3(0, 0, 2.5f);
        }
    }

    public Ball NewBall()
    {
        GameObject ball = GameObject.Instantiate(ballPrefab, worldNode);
        return ball.GetComponent<Ball>();
    }

    public void GameOver()
    {
        foreach (var ball in FindObjectsOfType<Ball>())
        {
            // Freezes every ball in place; Revive unfreezes the survivors.
            var rb = ball.GetComponent<Rigidbody>();
            rb.isKinematic = true;
        }

        m_GameViewController.OpenPanel("LosePanel");

        NativeMethods.LevelEvent("onLevelFailed", this.m_Goal.ToString());
    }

    public void Score(int number = 0)
    {
        m_Score += 10;
        m_Exp += 10;

        GameManager.Score += 10;
        m_LevelScore += 10;
        if (m_Score > GameManager.Best)
        {
            GameManager.Best = m_Score;
        }
        
        // At 10 per merge and a threshold of 400, a level-up comes every 40 merges.
        if(m_Exp >= k_LevelUpScore)
        {
            LevelUp();
        }

        m_GameViewController.UpdateScore(m_Score, m_Exp);
        m_GameViewController.UpdateLevelText(Level);
        m_GameViewController.UpdateTotalScore();
    }

    private void LevelUp()
    {
        Level++;
        m_Exp = 0;

        m_GameViewController.OpenPanel("LevelUpPanel");
    }

    public void Revive()
    {
        // Keeps the first ball found for each number and destroys later duplicates, so apart from
        // the held and goal balls at most one loose ball of each value remains; survivors are
        // unfrozen.
        var list = new List<int>();
        foreach (var ball in FindObjectsOfType<Ball>())
        {
            var rb = ball.GetComponent<Rigidbody>();
            if (ball == currentBall)
            {
                continue;
            }
            if (ball == m_GoalBall)
            {
                continue;
            }
            
            if (list.Contains(ball.number))
            {
                Destroy(ball.gameObject);
                continue;
            }

            list.Add(ball.number);
            rb.isKinematic = false;
        }
        SpawnNextBall();
    }

    public void UpdateUIInfos()
    {
        m_GameViewController.UpdateScore(m_Score, m_Exp);
        m_GameViewController.UpdateBestScoreText();
        m_GameViewController.UpdateBalanceText();
        m_GameViewController.UpdateLevelText(Level);
        m_GameViewController.UpdateItemAmounts();
        m_GameViewController.UpdateTotalScore();
    }
    
    private void SpawnGoalBall()
    {
        // Replaces any earlier goal ball, then shows the current goal value at the world's goal
        // point.
        if(m_GoalBall != null)
        {
            Destroy(m_GoalBall.gameObject);
        }

        var ball = NewBall();
        ball.name = "GoalBall";
        ball.Init(m_Goal, false);
        ball.transform.position = GameObject.FindObjectOfType<World>().goalPoint.position;
        m_GoalBall = ball;
    }

    public void LevelPass()
    {
        // Goals pass from 128 up to 4096; passing 4096 leaves a goal of 8192, which this check
        // then never lets through.
        if(m_Goal <= 4096)
        {
            NativeMethods.LevelEvent("onLevelPassed", this.m_Goal.ToString());

            this.m_Goal *= 2;
            m_GameViewController.OpenPanel("WonPanel");
            SpawnGoalBall();
            // The start event reports the new, doubled goal.
            m_LevelScore = 0;

            NativeMethods.LevelEvent("onLevelStart", this.m_Goal.ToString());
        }
    }

    private void PlayCombineEffect(Transform tran)
    {
        var go = GameObject.Instantiate(GameObject.FindObjectOfType<World>().combineEffect);
        go.SetActive(true);
        go.transform.position = tran.transform.position + new Vector3(0, 0, -1);
        PlaySFX("Combine");
        Utils.Vibrate();
    }

    public void Combine(Ball a, Ball b, bool isFallingBall = false)
    {
        // Two balls of 8192 or more never merge.
        if(a.number >= 8192 && b.number >= 8192)
        {
            return;
        }

        // A zero sleep threshold keeps both bodies from sleeping, even when the cooldown below
        // turns this merge away.
        a.GetComponent<Rigidbody>().sleepThreshold = 0;
        b.GetComponent<Rigidbody>().sleepThreshold = 0;

        // A merge within 0.25 seconds of the last one is refused, and CombineCoroutine clears the
        // flag.
        if(m_CombineCoroutine != null)
        {
            return;
        }

        var newBall = NewBall();
        newBall.PlaySpawnAnimation();
        // The merged ball appears midway between the pair with double a's value. For example, two
        // 64s give 128, which passes the level at the starting goal.
        newBall.transform.position = Vector3.Lerp(a.transform.position, b.transform.position, 0.5f);
        newBall.Init(a.number * 2, false);
        newBall.UnFreeze();

        if(newBall.number == m_Goal)
        {
            LevelPass();
        }

        // LevelPass has already run by this point, before the pair is destroyed and before
        // scoring.
        Destroy(a.gameObject);
        Destroy(b.gameObject);

        Score();

        m_CombineCoroutine = StartCoroutine(CombineCoroutine());
        PlayCombineEffect(newBall.transform);
        m_Combines++;
        // m_Combines is incremented first, so the table index is at least 0.
        TryOpenRedEnvelope();
        m_Combo++;

        if (m_ComboCoroutine != null)
        {
            StopCoroutine(m_ComboCoroutine);
            m_ComboCoroutine = null;
        }
        m_ComboCoroutine =StartCoroutine(ComboCoroutine());

        // An 8192 result is still scored and counted, then removed from play.
        if(newBall.number == 8192)
        {
            Destroy(newBall.gameObject);
        }
    }

    public void ResetCombineCount()
    {
        this.m_Combines = 0;
        m_IsP2 = false;
    }

    public void SetP2()
    {
        this.m_Combines = 0;
        m_IsP2 = true;
    }

    private void TryOpenRedEnvelope()
    {
        if(m_GameViewController.IsPanelOpened)
        {
            return;
        }

        // The index is merge count minus one. For example, on P1 the third merge reads P1[2] = 10,
        // and Range(0, 99) returns 0 to 98, so 10 of its 99 values claim. Merges past the fifth
        // keep reading 100.
        var i = m_Combines - 1;
        double chance;
        if (!m_IsP2)
        {
            if (i >= P1.Length)
            {
                i = P1.Length - 1;
            }
            chance = P1[i];
        }
        else
        {
            if (i >= P2.Length)
            {
                i = P2.Length - 1;
            }
            chance = P2[i];
        }

        if (UnityEngine.Random.Range(0, 99) < chance)
        {
            NativeMethods.ClaimRedEnvelope("red_ingame", Level, "");
        }
    }

    private IEnumerator ComboCoroutine()
    {
        yield return new WaitForSeconds(1.5f);
        m_Combo = 0;
    }

    private IEnumerator CombineCoroutine()
    {
        yield return new WaitForSeconds(0.25f);
        m_CombineCoroutine = null;
    }

    private void Update()
    {
        if(autoPlay)
        {
            // Auto play releases the held ball every tenth frame without moving it.
            if(Time.frameCount % 10 == 0)
            {
                this.HandleOnTouchEnd(Vector3.zero);
            }
        }
    }

    private void HandleOnTouchMove(Vector3 deltaPosition)
    {
        if(Utils.IsPointerClickOnUI())
        {
            return;
        }

        if (m_GameViewController.IsPanelOpened)
        {
            return;
        }

        if (currentBall != null)
        {
            var pos = currentBall.transform.position;
            // Only horizontal drag moves the held ball, and the guide line follows it.
            pos.x += deltaPosition.x;

            var sphereCollider = currentBall.GetComponentInChildren<SphereCollider>(true);

            // 移動時コリジョンチェック
            var colliders = Physics.OverlapSphere(pos, sphereCollider.radius, 1 << LayerMask.NameToLayer("Border"));
            // Clamps against the first overlapping Border collider only when moving toward it.
            // With a border on the left while moving left, the ball's edge rests on the border's
            // right side; for example, border centre x -3, width 1 and radius 0.5 give x = -3 +
            // 0.5 + 0.5 = -2.
            if (colliders.Length > 0)
            {
                // 左から進入してきた
                if (colliders[0].transform.position.x < currentBall.transform.position.x && deltaPosition.x < 0)
                {
                    var newX = colliders[0].transform.position.x + colliders[0].bounds.size.x * 0.5f + sphereCollider.radius;
                    pos.x = newX;
                }
                // 右から進入してきた
                else if (colliders[0].transform.position.x > currentBall.transform.position.x && deltaPosition.x > 0)
                {
                    var newX = colliders[0].transform.position.x - colliders[0].bounds.size.x * 0.5f - sphereCollider.radius;
                    pos.x = newX;
                }
            }

            currentBall.transform.position = pos;
            line.transform.position = pos + new Vector3(0, 0, 2.5f);
        }
    }

    private void HandleOnTouchEnd(Vector3 pos)
    {
        // The UI check comes before IgnoreTap, so a tap on UI leaves the flag set for the next
        // tap.
        if(Utils.IsPointerClickOnUI())
        {
            return;
        }

        if(IgnoreTap)
        {
            IgnoreTap = false;
            return;
        }

        if (m_GameViewController.IsPanelOpened)
        {
            return;
        }

        if(currentBall != null)
        {
            // Releasing hands the ball to physics and clears currentBall; no new held ball is made
            // here.
            currentBall.StartFall();
            currentBall.name = "Ball";
            currentBall = null;
            line.gameObject.SetActive(false);
        }
    }

    public static int RandomizeNumber()
    {
        // A roll from 0 to 100 is matched against cumulative rate intervals in list order. For
        // example, with rates 50, 30 and 20 a roll of 65 misses [0, 50] and falls in [50, 80],
        // giving the second entry's number. A roll exactly on a boundary takes the earlier entry.
        var pickUpRateNumber = UnityEngine.Random.value * 100;

        var ballParams = FindObjectOfType<GameSettings>().ballParams;

        int step = 0;
        float before = 0;
        float next = ballParams[0].rate;
        for (int i = 0; i < ballParams.Count; i++)
        {
            if (pickUpRateNumber >= before && pickUpRateNumber <= next)
            {
                break;
            }
            before = next;
            next += ballParams[++step].rate;
        }

        return ballParams[step].number;
    }
    
    public void PlaySFX(string name)
    {
        // With sound off, the clip lookup is skipped too.
        if(GameManager.SoundOn == false)
        {
            return;
        }
        
        var clip = m_GameSettings.GetSFX(name);
        m_AudioSource.PlayOneShot(clip);
    }

    private void UpdateRedEnvelopeThreshold()
    {
        // Integer Random.Range excludes the max, so the defaults 5 and 8 give 5, 6 or 7.
        m_RedEnvelopeThreshold = Random.Range(m_GameSettings.minRedEnvelopeCombineTimes, m_GameSettings.maxRedEnvelopeCombineTimes);
    }
}
