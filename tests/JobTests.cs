/*
 * Plays each job end to end through Play. Each test starts a fresh host, which is seeded and run
 * into the game scene unless told otherwise. It then sends touch, drag, click, wait, remote and
 * native-message commands. Finally it checks scene objects, TextMeshPro texts, the open panel, the
 * printed ad, audio and vibration lines, and the native calls recorded in AndroidJavaObject.Calls.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>One test a job of ../shared/jobs.md, through the example's scenes and host commands.</summary>
public class JobTests
{
    [Fact]
    public void Job01_Start()
    {
        // start: false leaves the host unseeded, so the board can be read before the host reaches
        // scene 1.
        var play = new Play(start: false);
        Assert.Contains("progress bar width 92.2", play.Do("board"));
        // The bar reads 92.2 at first and 922 after the seed and 2.3 s of waiting. Another 0.3 s
        // must reach scene 1, and log joins the start output with that wait's output so the ad
        // set-up lines are searched in both.
        Assert.Contains("progress bar width 922", play.Do("seed 1", "wait 2.3", "board"));
        var log = play.Log + play.Do("wait 0.3");
        Assert.Equal(1, Engine.Scene);
        Assert.NotNull(Go("Main").GetComponent<Main>());
        Assert.Contains("[ads] initialised YOUR_TOPON_APP_ID, channel toutiao", log);
        foreach (var kind in new[] { "banner 1080x160", "interstitial", "native", "rewarded" })
        {
            Assert.Contains("[ads] load " + kind, log);
        }
        Assert.Contains("[ads] banner shown at bottom", log);
        Assert.Equal("当前分数 0", Text("ScoreText"));
        Assert.Equal("最高 0", Text("BestScoreText"));
        Assert.Equal("￥0.00", Text("BalanceText"));
        Assert.Equal("1<size=22>级</size>", Text("LevelText"));
        Assert.Equal("1", Text("ColorfulBallBtn/Amount"));
        Assert.Equal("0", Text("HammerBtn/Amount"));
        // The first held ball is drawn from 2 to 32, and the goal opens at 128, matching the
        // onLevelStart(128) call.
        Assert.Contains(Held.number, new[] { 2, 4, 8, 16, 32 });
        Assert.Equal(128, Go("GoalBall").GetComponent<Ball>().number);
        Assert.Contains("com.yoloogames.gaming.YolooEvents.onLevelStart(128)", AndroidJavaObject.Calls);
    }

    [Fact]
    public void Job02_AimAndDrop()
    {
        var play = new Play();
        var held = Held;
        // Touch then drag puts the held ball at the world x under the pointer, and the aim line
        // follows it.
        play.Do("touch 540 960", "drag 640 960");
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(640, 960, 0)).x, held.transform.position.x, 4);
        Assert.Equal(held.transform.position.x, Running.line.transform.position.x, 4);
        // A drag far past the right edge stops the ball at 3.06 − 0.25 − 0.5 = 2.31 instead of
        // following the pointer.
        play.Do("drag 1240 960");
        Assert.Equal(3.06f - 0.25f - 0.5f, held.transform.position.x, 4);
        // Dragging back left in steps ends at the mirrored bound, −2.31.
        play.Do("drag 640 960", "drag 340 960", "drag 140 960");
        Assert.Equal(-3.06f + 0.25f + 0.5f, held.transform.position.x, 4);
        // Release drops the ball: it takes the name Ball, sits at z 0, and the aim line is hidden.
        play.Do("release");
        Assert.Equal("Ball", held.name);
        Assert.Equal(0, held.transform.position.z);
        Assert.False(Running.line.activeSelf);
    }

    [Fact]
    public void Job03_LandAndMerge()
    {
        var play = new Play();
        var first = Held;
        // Landing on the floor hands the player a new ball rather than keeping the first.
        play.Drop("Floor");
        Assert.True(Held && Held != first);
        var n = Held.number;
        // A same-number ball rests at x 1, and Drop targets it by instance id. The two merge into
        // one ball of 2n at that x, worth 10 points, with the combine sound and a 200 ms
        // vibration.
        var below = play.Spawn(n, 1);
        var log = play.Drop(Id(below).ToString());
        Assert.False(below);
        var merged = Assert.Single(Balls(2 * n));
        Assert.Equal(1, merged.transform.position.x, 4);
        Assert.Equal("当前分数 10", Text("ScoreText"));
        Assert.Contains("[audio] Combine", log);
        Assert.Contains("[vibrate] 200 ms", log);
        // A ball four times the held number can never equal it, so the drop onto it merges nothing
        // and the score stays 10.
        var other = play.Spawn(Held.number * 4, -1);
        play.Drop(Id(other).ToString());
        Assert.True(other);
        Assert.Equal("当前分数 10", Text("ScoreText"));
    }

    [Fact]
    public void Job04_ScoreAndLevelUp()
    {
        var play = new Play();
        Assert.Equal("累积 0", Text("TotalScoreText"));
        // Each Merge adds 10 to the total. After the first, the bar's offsetMax.x is −(1 −
        // 10/400)·600 = −585.
        play.Merge();
        Assert.Equal("累积 10", Text("TotalScoreText"));
        Assert.Equal(10, GameManager.Best);
        Assert.Equal(-(1 - 10 / 400f) * 600, Find<GameViewController>().fullFillBar.offsetMax.x, 3);
        var log = "";
        // 39 more merges bring the total to 400, which opens the level-up panel at level 2. The
        // bar then reads −600, the formula's value for zero progress.
        for (int i = 0; i < 39; i++)
        {
            log += play.Merge();
        }
        Assert.Equal("LevelUpPanel", Panel);
        Assert.Equal("2", Text("LevelUpPanel/Level"));
        Assert.Equal("2<size=22>级</size>", Text("LevelText"));
        Assert.Equal("累积 400", Text("TotalScoreText"));
        Assert.Equal(-600, Find<GameViewController>().fullFillBar.offsetMax.x);
        Assert.Contains("[ads] native ad shown", log);
        // The host answers the native CanShowInterstitial query with true, so confirming the
        // level-up panel shows an interstitial and the panel is gone within 0.1 s.
        play.Do("answer CanShowInterstitial true");
        Assert.Contains("[ads] interstitial shown", play.Do("click LevelUpPanel/ConfirmBtn", "wait 0.1"));
        Assert.Null(Panel);
    }

    [Fact]
    public void Job05_ReachTheGoal()
    {
        var play = new Play();
        // Two 64s merge into 128, the goal. This passes level 128, moves the goal to 256 and opens
        // the won panel.
        var log = play.Pair(64);
        Assert.Contains("com.yoloogames.gaming.YolooEvents.onLevelPassed(128)", AndroidJavaObject.Calls);
        Assert.Equal("com.yoloogames.gaming.YolooEvents.onLevelStart(256)", AndroidJavaObject.Calls.Last());
        Assert.Equal(256, Go("GoalBall").GetComponent<Ball>().number);
        Assert.Equal("WonPanel", Panel);
        Assert.Equal("0", Text("WonPanel/Score"));
        Assert.StartsWith("最高记录 ", Text("WonPanel/Best"));
        Assert.Contains("[ads] native ad shown", log);
        play.Do("click WonPanel/ConfirmBtn", "wait 0.1");
        Assert.Null(Panel);
    }

    [Fact]
    public void Job06_GameOverReviveGiveUp()
    {
        var play = new Play();
        // Three balls are placed, then the held ball lands on the goal ball. That ends the game,
        // makes every Rigidbody kinematic and reports onLevelFailed(128).
        play.Spawn(2, -1);
        play.Spawn(2, 0);
        play.Spawn(4, 1);
        play.Drop("GoalBall");
        Assert.Equal("LosePanel", Panel);
        Assert.Equal("com.yoloogames.gaming.YolooEvents.onLevelFailed(128)", AndroidJavaObject.Calls.Last());
        Assert.All(Object.FindObjectsOfType<Rigidbody>(), r => Assert.True(r.isKinematic));
        // Reviving leaves no two kept balls of the same number, yet a 2 survives and a ball is
        // held again.
        play.Do("click LosePanel/ReviveBtn", "wait 0.1");
        var kept = Object.FindObjectsOfType<Ball>().Where(b => b != Held && b.name != "GoalBall").Select(b => b.number).ToList();
        Assert.Equal(kept.Distinct().Count(), kept.Count);
        Assert.Contains(2, kept);
        Assert.True(Held);
        play.Drop("GoalBall");
        // Giving up after a second loss clears the board to two balls and the score to 0.
        play.Do("click LosePanel/GiveUpBtn", "wait 0.1");
        Assert.Null(Panel);
        Assert.Equal(2, Object.FindObjectsOfType<Ball>().Length);
        Assert.Equal("当前分数 0", Text("ScoreText"));
    }

    [Fact]
    public void Job07_Restart()
    {
        var play = new Play();
        // One merge leaves score and best at 10, which the restart panel shows.
        play.Merge();
        play.Do("click RefreshBtn");
        Assert.Equal("RestartPanel", Panel);
        Assert.Equal("10", Text("RestartPanel/Score"));
        Assert.Equal("最高记录 10", Text("RestartPanel/Best"));
        // Closing keeps the board: the new held ball, the goal and the merged ball make three.
        play.Do("click RestartPanel/CloseBtn", "wait 0.1");
        Assert.Null(Panel);
        Assert.Equal(3, Object.FindObjectsOfType<Ball>().Length);
        // Confirming shows an interstitial and resets board and score as giving up does.
        var log = play.Do("click RefreshBtn", "click RestartPanel/ConfirmBtn", "wait 0.1");
        Assert.Contains("[ads] interstitial shown", log);
        Assert.Null(Panel);
        Assert.Equal("当前分数 0", Text("ScoreText"));
        Assert.Equal(2, Object.FindObjectsOfType<Ball>().Length);
    }

    [Fact]
    public void Job08_RainbowBall()
    {
        var play = new Play();
        var held = Held;
        // Spending the one rainbow ball re-skins the held ball, plays its animation and hides its
        // number label.
        play.Do("click ColorfulBallBtn");
        Assert.Equal("0", Text("ColorfulBallBtn/Amount"));
        Assert.Equal("Colorball", held.ballSpriteRenderer.sprite.name);
        Assert.Equal("Colorball", held.ballSpriteRenderer.GetComponent<Animation>().playing);
        Assert.False(held.GetComponentInChildren<UnityEngine.UI.Text>().enabled);
        // The first tap after an item button does not drop. Drop's own tap then lands the rainbow
        // ball on a 512, giving a single 1024.
        play.Do("tap 540 960");
        Assert.Equal(held, Held);
        var below = play.Spawn(512, 1);
        play.Drop(Id(below).ToString());
        Assert.Single(Balls(1024));
        // Once the merge throttle has lapsed, a click with none left plays a rewarded ad reported
        // as item_ball and grants one.
        var log = play.Do("wait 0.25", "click ColorfulBallBtn");
        Assert.Equal("1", Text("ColorfulBallBtn/Amount"));
        Assert.Contains("[android] com.yoloogames.gaming.YolooEvents.onRewardedAdImpression(item_ball)", log);
    }

    [Fact]
    public void Job09_Hammer()
    {
        var play = new Play();
        // With no hammers, the first click goes through a rewarded ad and grants one.
        var log = play.Do("click HammerBtn");
        Assert.Equal("1", Text("HammerBtn/Amount"));
        Assert.Contains("[android] com.yoloogames.gaming.YolooEvents.onRewardedAdImpression(itme_hammer)", log);
        var hammer = Find<World>().hammer;
        // The next click raises the hammer, and ten seconds without a target put it away.
        play.Do("click HammerBtn");
        Assert.True(hammer.activeSelf);
        play.Do("wait 10");
        Assert.False(hammer.activeSelf);
        var ball = play.Spawn(8, 1);
        var held = Held;
        // Once raised again, clicking a ball by instance id removes it with the combine sound. It
        // spends the hammer and leaves the held ball in hand.
        play.Do("click HammerBtn");
        log = play.Do($"click {Id(ball)}");
        Assert.False(ball);
        Assert.Equal(held, Held);
        Assert.Contains("[audio] Combine", log);
        Assert.Equal("0", Text("HammerBtn/Amount"));
        Assert.False(hammer.activeSelf);
    }

    [Fact]
    public void Job10_RedEnvelopeChance()
    {
        var play = new Play();
        // A P1 table of [100] makes the next merge claim an envelope.
        play.Do("send Main HandleP1Json [100]");
        play.Merge();
        Assert.Contains("com.gardevia.Functions.ClaimRedEnvelope(red_ingame, 1, )", AndroidJavaObject.Calls);
        // With P1 at [0] and P2 at [100], a merge claims nothing. Only after a red box has been
        // shown and closed does a merge claim again.
        play.Do("send Main HandleP1Json [0]", "send Main HandleP2Json [100]");
        var calls = AndroidJavaObject.Calls.Count(c => c.Contains("ClaimRedEnvelope"));
        play.Merge();
        Assert.Equal(calls, AndroidJavaObject.Calls.Count(c => c.Contains("ClaimRedEnvelope")));
        play.RedBox();
        play.Do("click RedBoxPanel/CloseBtn", "wait 0.1");
        play.Merge();
        Assert.Equal(calls + 1, AndroidJavaObject.Calls.Count(c => c.Contains("ClaimRedEnvelope")));
    }

    [Fact]
    public void Job11_RedBox()
    {
        var play = new Play();
        // A direct box (1) shows its close button only after 2 s, and opening it calls
        // OpenRedEnvelope without a rewarded video.
        play.Do("send Main HandleOnRedEnvelopeReady 1");
        Assert.Equal("RedBoxPanel", Panel);
        Assert.Null(Go("RedBoxPanel/CloseBtn"));
        play.Do("wait 2");
        Assert.NotNull(Go("RedBoxPanel/CloseBtn"));
        var log = play.Do("click RedBoxPanel/OpenBtn");
        Assert.Contains("[android] com.gardevia.Functions.OpenRedEnvelope(red_ingame)", log);
        Assert.DoesNotContain("[ads] rewarded video played", log);
        // The amount is in cents: 150 gives ￥1.50 and a tip of 100 − 1.50 = 98.50. The banner
        // gives way to a native ad until the result panel closes.
        log = play.Do("send Main HandleOnOpenRedEnvelopeSuccess 150");
        Assert.Equal("￥1.50", Text("BalanceText"));
        Assert.Equal("RedBoxResultPanel", Panel);
        Assert.Equal("1.50", Text("RedBoxResultPanel/Amount"));
        Assert.Equal("再赚取98.50元即可提现", Text("RedBoxResultPanel/Tip"));
        Assert.Contains("[ads] banner hidden", log);
        Assert.Contains("[ads] native ad shown", log);
        Assert.Contains("[ads] banner shown at bottom", play.Do("click RedBoxResultPanel/CloseBtn", "wait 0.1"));
        // A default box (0) plays a rewarded video first. Adding 10150 makes the balance 103.00,
        // over 100, so the tip stops at 0.00.
        play.RedBox();
        Assert.Contains("[ads] rewarded video played", play.Do("click RedBoxPanel/OpenBtn"));
        play.Do("send Main HandleOnOpenRedEnvelopeSuccess 10150");
        Assert.Equal("再赚取0.00元即可提现", Text("RedBoxResultPanel/Tip"));
        play.Do("click RedBoxResultPanel/WithdrawBtn");
        Assert.Equal("WithdrawPanel", Panel);
        play.Do("click WithdrawPanel/CloseBtn", "wait 0.1");
        // Closing a box without opening it brings out the float ball.
        play.RedBox();
        play.Do("click RedBoxPanel/CloseBtn");
        Assert.True(Find<World>().floatBall.activeSelf);
    }

    [Fact]
    public void Job12_FloatBall()
    {
        var play = new Play();
        var floatBall = Find<World>().floatBall;
        play.RedBox();
        // The float ball is still shown 19.9 s after the close and gone by 20.1 s.
        play.Do("click RedBoxPanel/CloseBtn", "wait 19.9");
        Assert.True(floatBall.activeSelf);
        play.Do("wait 0.2");
        Assert.False(floatBall.activeSelf);
        play.RedBox();
        // Clicking it hides it, plays a rewarded video and reports the bubble click.
        var log = play.Do("click RedBoxPanel/CloseBtn", "wait 0.1", "click FloatBall");
        Assert.False(floatBall.activeSelf);
        Assert.Contains("[ads] rewarded video played", log);
        Assert.Contains("RedEnvelopeEvents.onBubbleClicked()", log);
    }

    [Fact]
    public void Job13_Withdraw()
    {
        var play = new Play();
        var log = play.Do("click WithdrawBtn");
        Assert.Equal("WithdrawPanel", Panel);
        // The user name is ID plus eight digits. With a zero balance, picking Price2 then Price3
        // leaves only the third marked, and the withdraw and records buttons answer with alerts.
        Assert.Matches(@"^用户 ID\d{8}$", Text("WithdrawPanel/UserName"));
        Assert.Equal("当前账户余额: 0元", Text("WithdrawPanel/Tip"));
        Assert.Contains("YolooEvents.onEvent(withdraw_display)", log);
        play.Do("click Price2", "click Price3");
        Assert.Equal(new[] { false, false, true }, Find<WithdrawViewController>().selects.Select(s => s.transform.GetChild(0).gameObject.activeSelf));
        Assert.Contains("Alter(余额未达到提现要求，请再接再厉噢~)", play.Do("click WithdrawPanel/WithdrawBtn"));
        Assert.Contains("Alter(暂无记录)", play.Do("click WithdrawPanel/RecordsBtn"));
        play.Do("click WithdrawPanel/CloseBtn", "wait 0.1");
        Assert.Null(Panel);
    }

    [Fact]
    public void Job14_Settings()
    {
        var play = new Play();
        // Each setting turned off dims its button to alpha 0.3 and disables its colour image. With
        // sound and vibration off, a merge prints neither.
        play.Do("click SetupBtn");
        var setup = Find<SetupViewController>();
        Assert.Equal(1, setup.musicBtn.canvasGroup.alpha);
        play.Do("click SetupPanel/MusicBtn", "click SetupPanel/SoundBtn", "click SetupPanel/VibrateBtn");
        Assert.False(GameManager.MusicOn || GameManager.SoundOn || GameManager.VibrateOn);
        Assert.Equal(0.3f, setup.vibrateBtn.canvasGroup.alpha);
        Assert.False(setup.soundBtn.colorImage.enabled);
        play.Do("click SetupPanel/CloseBtn", "wait 0.1");
        Assert.Null(Panel);
        var log = play.Merge();
        Assert.DoesNotContain("[audio]", log);
        Assert.DoesNotContain("[vibrate]", log);
        play.Do("click SetupBtn", "click SetupPanel/MusicBtn");
        Assert.True(GameManager.MusicOn);
        play.Do("click SetupPanel/QuitBtn");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void Job15_LoginAndBalance()
    {
        var play = new Play();
        // SDK initialisation triggers a login with null. The logged-in amount of 1234 cents shows
        // as ￥12.34.
        Assert.Contains("[android] com.gardevia.Functions.Login(null)", play.Do("send Main HandleOnGameSdkInitialized"));
        play.Do("send Main HandleOnUserLoggedInWithRedEnvelopeEnabled 1234");
        Assert.Equal("￥12.34", Text("BalanceText"));
    }

    [Fact]
    public void Job16_RemoteHalt()
    {
        var play = new Play();
        // A remote halt of 0 leaves the game running, while 1 removes it.
        play.Do("remote halt 0");
        Assert.NotNull(Find<Game>());
        play.Do("remote halt 1");
        Assert.Null(Find<Game>());
    }

    [Fact]
    public void Job17_AdLifeCycle()
    {
        var play = new Play();
        play.RedBox();
        // With ads off, the first open still reports impression and reward and opens the envelope.
        // The failed reload logs no fill but shows no alert.
        var log = play.Do("ads off", "click RedBoxPanel/OpenBtn");
        Assert.Contains("YolooEvents.onRewardedAdImpression(red_ingame)", log);
        Assert.Contains("YolooEvents.onRewardedAdReward(red_ingame)", log);
        Assert.Contains("Functions.OpenRedEnvelope(red_ingame)", log);
        Assert.Contains("[ads] load rewarded YOUR_REWARDED_PLACEMENT_ID: no fill", log);
        Assert.DoesNotContain("Functions.Alter(", log);
        // The second open finds no ad loaded, so it alerts the player and retries the load.
        log = play.Do("click RedBoxPanel/OpenBtn");
        Assert.Contains("Functions.Alter(广告尚未加载成功，请稍后重试)", log);
        Assert.Contains("[ads] load rewarded", log);
        play.Do("ads on", "click RedBoxPanel/CloseBtn", "wait 0.1");
        // After the restart's interstitial is shown, the next one is loaded.
        log = play.Do("click RefreshBtn", "click RestartPanel/ConfirmBtn");
        Assert.Contains("YolooEvents.onEvent(ads_interstitialtotal_shown)", log);
        Assert.Contains("[ads] load interstitial", log.Substring(log.IndexOf("[ads] interstitial shown")));
    }

    [Fact]
    public void Job18_Scroller()
    {
        var play = new Play();
        var scroller = Find<GameViewController>().scroller;
        // The scroller stays hidden for the first 19.4 s and is shown by 34.6 s, carrying an
        // eight-digit ID, until OnPlayFinished hides it.
        play.Do("wait 19.4");
        Assert.False(scroller.activeSelf);
        play.Do("wait 15.2");
        Assert.True(scroller.activeSelf);
        Assert.Matches("^恭喜<color=#90ceff>ID\\d{8}</color>用户成功提现<color=#ffc300>100</color>元$", Text("Scroller/Text"));
        play.Do("send Scroller OnPlayFinished");
        Assert.False(scroller.activeSelf);
    }

    [Fact]
    public void Job19_ScreenFit()
    {
        // On 1080×2400 with safe insets of 100 at the bottom and 80 at the top, the camera is 5.62
        // world units wide. Top sits at 2400 − 200 − 80 = 2120, Body at 1200 − 80 = 1120 and
        // Bottom at 100 + 100 = 200.
        new Play(width: 1080, height: 2400, safeBottom: 100, safeTop: 80);
        Assert.Equal(2 * 5 * 0.562f, 2 * Camera.main.orthographicSize * Camera.main.aspect, 3);
        Assert.Equal(2400 - 200 - 80, Go("Top").transform.position.y);
        Assert.Equal(1200 - 80, Go("Body").transform.position.y);
        Assert.Equal(100 + 100, Go("Bottom").transform.position.y);
    }

    [Fact]
    public void Job20_SavedProgress()
    {
        // The temp path is deleted so the first Play starts with no saved prefs.
        var prefs = System.IO.Path.GetTempFileName();
        System.IO.File.Delete(prefs);
        var play = new Play(prefs);
        Assert.True(GameManager.SoundOn && GameManager.MusicOn);
        play.Merge();
        play.Do("click HammerBtn", "click SetupBtn", "click SetupPanel/MusicBtn");
        var user = GameManager.LocalUserName;
        // A second Play on the same file keeps best and total at 10, level 1, the ad-earned
        // hammer, music off and the user name.
        new Play(prefs);
        Assert.Equal("最高 10", Text("BestScoreText"));
        Assert.Equal("累积 10", Text("TotalScoreText"));
        Assert.Equal("1<size=22>级</size>", Text("LevelText"));
        Assert.Equal("1", Text("HammerBtn/Amount"));
        Assert.False(GameManager.MusicOn);
        Assert.Equal(user, GameManager.LocalUserName);
        // RemovePlayerPrefs wipes the saved values, so the next Play is back to defaults with a
        // new user name.
        Find<GameManager>().RemovePlayerPrefs();
        new Play(prefs);
        Assert.Equal("最高 0", Text("BestScoreText"));
        Assert.True(GameManager.MusicOn);
        Assert.NotEqual(user, GameManager.LocalUserName);
        System.IO.File.Delete(prefs);
    }

    [Fact]
    public void Job21_WorldRedEnvelope()
    {
        var play = new Play();
        // The world's envelope opens under the name game, not red_ingame.
        Assert.Contains("[android] com.gardevia.Functions.OpenRedEnvelope(game)", play.Do("click RedEnvelope"));
    }

    [Fact]
    public void Job22_AutoPlay()
    {
        var play = new Play();
        var held = Held;
        // With autoplay on, the held ball drops by itself within 0.17 s.
        Running.autoPlay = true;
        play.Do("wait 0.17");
        Assert.Equal("Ball", held.name);
    }
}
