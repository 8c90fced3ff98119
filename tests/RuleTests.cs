/*
 * Checks the rules beneath the jobs, each on a fresh Play. It covers the rate bands that pick a
 * ball's number, the quarter-second merge throttle, goal doubling and its cap, and the envelope
 * claim schedule. It also covers panel and tap handling, the death line, the rainbow ball's limit,
 * the combine effect and the interstitial cadence after red boxes.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void BallNumberIsDrawnByRateBands()
    {
        new Play();
        var bands = Find<GameSettings>().ballParams;
        for (int seed = 0; seed < 300; seed++)
        {
            Random.InitState(seed);
            // Bands are cumulative: with rates 40 and 60, a roll of 55 fails the first (55 > 40)
            // and matches the second (55 ≤ 100). Reseeding makes RandomizeNumber draw from the
            // same state as the expected roll.
            var roll = Random.value * 100;
            float top = 0;
            var expected = bands.First(b => roll <= (top += b.rate)).number;
            Random.InitState(seed);
            Assert.Equal(expected, Game.RandomizeNumber());
        }
    }

    [Fact]
    public void OneMergeAQuarterSecondTheRestRetryWhileTouching()
    {
        var play = new Play();
        // Both pairs touch at once but only the 2s merge. The 8s stay apart until the quarter
        // second is up, then merge on retry into 16.
        play.Pair(2);
        play.Pair(8);
        Assert.Single(Balls(4));
        play.Do("wait 0.15");
        Assert.Equal(2, Balls(8).Length);
        play.Do("wait 0.1");
        Assert.Empty(Balls(8));
        Assert.Single(Balls(16));
    }

    [Fact]
    public void GoalDoublesUpTo8192AndTopBallsMergeAway()
    {
        var play = new Play();
        // Pairs from 64 to 2048 are six wins, doubling the goal from 128 to 128·2⁶ = 8192.
        for (int n = 64; n <= 2048; n *= 2)
        {
            play.Pair(n);
            play.Do("click WonPanel/ConfirmBtn", "wait 0.3");
        }
        var goal = Go("GoalBall").GetComponent<Ball>();
        Assert.Equal(8192, goal.number);
        // Two 4096s merge with no new level, and the resulting 8192 leaves the board. Two 8192s
        // never merge, so the score of 70 is seven merges of 10.
        play.Pair(4096);
        play.Do("wait 0.3");
        Assert.Null(Panel);
        Assert.Equal(8192, goal.number);
        Assert.Empty(Balls(8192));
        Assert.Equal(6, AndroidJavaObject.Calls.Count(c => c.Contains("onLevelPassed")));
        play.Pair(8192);
        play.Do("wait 0.3");
        Assert.Equal(2, Balls(8192).Length);
        Assert.Equal("当前分数 70", Text("ScoreText"));
    }

    [Fact]
    public void RedEnvelopeChanceFollowsTheMergeCountAndItsTable()
    {
        var play = new Play();
        int Claims() => AndroidJavaObject.Calls.Count(c => c.Contains("ClaimRedEnvelope"));
        // The first two merges claim nothing, while each of merges 5 to 7 claims once.
        play.Merge();
        play.Merge();
        Assert.Equal(0, Claims());
        play.Merge();
        play.Merge();
        var before = Claims();
        play.Merge();
        play.Merge();
        play.Merge();
        Assert.Equal(before + 3, Claims());
        play.RedBox();
        play.Do("click RedBoxPanel/CloseBtn", "wait 0.1");
        // After a red box is closed, the next three merges claim nothing.
        before = Claims();
        play.Merge();
        play.Merge();
        play.Merge();
        Assert.Equal(before, Claims());
        // After a direct box is opened and closed, the fifth merge claims again.
        play.RedBox("1");
        play.Do("send Main HandleOnOpenRedEnvelopeSuccess 100", "click RedBoxResultPanel/CloseBtn", "wait 0.1");
        for (int i = 0; i < 4; i++)
        {
            play.Merge();
        }
        before = Claims();
        play.Merge();
        Assert.Equal(before + 1, Claims());
    }

    [Fact]
    public void OnePanelAtATimeAndItsClosingTapDropsNothing()
    {
        var play = new Play();
        // A box arriving while settings are open does not replace them. On close, the controller
        // is gone at once, but the panel still counts as open until 0.02 s pass, and the closing
        // tap drops nothing.
        play.Do("click SetupBtn", "send Main HandleOnRedEnvelopeReady 1");
        Assert.Equal("SetupPanel", Panel);
        var held = Held;
        play.Do("click SetupPanel/CloseBtn");
        Assert.False(Find<SetupViewController>());
        Assert.Equal("SetupPanel", Panel);
        Assert.Equal(held, Held);
        play.Do("wait 0.02");
        Assert.Null(Panel);
    }

    [Fact]
    public void NoDropOnUiNorOnceAfterAnItemButton()
    {
        var play = new Play();
        var held = Held;
        // A tap at (150, 1840) keeps the ball. After an item button, one tap is swallowed and the
        // next one drops.
        play.Do("tap 150 1840");
        Assert.Equal(held, Held);
        play.Do("click HammerBtn", "tap 540 960");
        Assert.Equal(held, Held);
        play.Do("tap 540 960");
        Assert.Equal("Ball", held.name);
    }

    [Fact]
    public void OnlyALandingAtOrAboveTheDeathLineEndsTheGame()
    {
        var play = new Play();
        var low = play.Spawn(1024, 1);
        // A target resting at k_DeathHeight − 1 ends the game, while one 0.01 lower does not.
        low.transform.position = new Vector3(1, GameSettings.k_DeathHeight - 1.01f, 0);
        play.Drop(Id(low).ToString());
        Assert.Null(Panel);
        Assert.True(Held);
        var high = play.Spawn(1024, -1);
        high.transform.position = new Vector3(-1, GameSettings.k_DeathHeight - 1, 0);
        play.Drop(Id(high).ToString());
        Assert.Equal("LosePanel", Panel);
    }

    [Fact]
    public void RainbowBallLeavesNumbersAbove512()
    {
        var play = new Play();
        // A rainbow ball on a 1024 leaves it unchanged, and no 2048 appears.
        play.Do("click ColorfulBallBtn", "tap 540 960");
        var below = play.Spawn(1024, 1);
        play.Drop(Id(below).ToString());
        play.Do("wait 0.3");
        Assert.Single(Balls(1024));
        Assert.Empty(Balls(2048));
    }

    [Fact]
    public void CombineEffectFadesItsLightAwayAndVariesItsPitch()
    {
        var play = new Play();
        play.Pair(2);
        var fade = Find<EpicToonFX.ETFXLightFade>();
        var light = fade.GetComponent<Light>();
        // The light dims to between 0.1 and 0.9 at 0.1 s and is destroyed by 0.25 s. The combine
        // sound's pitch lands within 0.9 to 1.1 and is not exactly 1.
        play.Do("wait 0.1");
        Assert.InRange(light.intensity, 0.1f, 0.9f);
        play.Do("wait 0.15");
        Assert.False(light);
        var pitch = fade.transform.parent.GetComponentInChildren<AudioSource>().pitch;
        Assert.InRange(pitch, 0.9f, 1.1f);
        Assert.NotEqual(1f, pitch);
    }

    [Fact]
    public void EverySecondRedBoxCloseShowsAnInterstitialWhenAllowed()
    {
        var play = new Play();
        string Close() => play.RedBox() + play.Do("click RedBoxPanel/CloseBtn", "wait 0.1");
        // With interstitials allowed, only the second of three closes shows one. Once the answer
        // is false, the fourth close asks CanShowInterstitial(int_red) and shows none.
        play.Do("answer CanShowInterstitial true");
        Assert.DoesNotContain("[ads] interstitial shown", Close());
        Assert.Contains("[ads] interstitial shown", Close());
        Assert.DoesNotContain("[ads] interstitial shown", Close());
        play.Do("answer CanShowInterstitial false");
        var log = Close();
        Assert.Contains("com.gardevia.Functions.CanShowInterstitial(int_red)", log);
        Assert.DoesNotContain("[ads] interstitial shown", log);
    }
}
