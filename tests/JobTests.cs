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
        var play = new Play(start: false);
        Assert.Contains("progress bar width 92.2", play.Do("board"));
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
        Assert.Contains(Held.number, new[] { 2, 4, 8, 16, 32 });
        Assert.Equal(128, Go("GoalBall").GetComponent<Ball>().number);
        Assert.Contains("com.yoloogames.gaming.YolooEvents.onLevelStart(128)", AndroidJavaObject.Calls);
    }

    [Fact]
    public void Job02_AimAndDrop()
    {
        var play = new Play();
        var held = Held;
        play.Do("touch 540 960", "drag 640 960");
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(640, 960, 0)).x, held.transform.position.x, 4);
        Assert.Equal(held.transform.position.x, Running.line.transform.position.x, 4);
        play.Do("drag 1240 960");
        Assert.Equal(3.06f - 0.25f - 0.5f, held.transform.position.x, 4);
        play.Do("drag 640 960", "drag 340 960", "drag 140 960");
        Assert.Equal(-3.06f + 0.25f + 0.5f, held.transform.position.x, 4);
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
        play.Drop("Floor");
        Assert.True(Held && Held != first);
        var n = Held.number;
        var below = play.Spawn(n, 1);
        var log = play.Drop(Id(below).ToString());
        Assert.False(below);
        var merged = Assert.Single(Balls(2 * n));
        Assert.Equal(1, merged.transform.position.x, 4);
        Assert.Equal("当前分数 10", Text("ScoreText"));
        Assert.Contains("[audio] Combine", log);
        Assert.Contains("[vibrate] 200 ms", log);
        var other = play.Spawn(Held.number * 4, -1);
        play.Drop(Id(other).ToString());
        Assert.True(other);
        Assert.Equal("当前分数 10", Text("ScoreText"));
    }
}
