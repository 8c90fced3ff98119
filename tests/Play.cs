using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example host as a player would and returns what it printed.</summary>
public class Play
{
    public readonly Host Host;
    /// <summary>What the start printed.</summary>
    public readonly string Log;

    /// <summary>A new start; unless told not to, seeded and run into the game scene.</summary>
    public Play(string prefs = null, int width = 1080, int height = 1920, float safeBottom = 0, float safeTop = 0, bool start = true)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Host = new Host(width, height, safeBottom, safeTop, prefs);
        Log = output + (start ? Do("seed 1", "wait 3") : "");
    }

    public string Do(params string[] lines)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (var line in lines)
        {
            Host.Command(line);
        }
        return output.ToString();
    }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
    public static GameObject Go(string path) { return GameObject.Find(path); }
    public static string Text(string path) { return Go(path).GetComponent<TMPro.TextMeshProUGUI>().text; }
    public static Game Running { get { return Find<Game>(); } }
    public static Ball Held { get { return Running.currentBall; } }
    public static string Panel { get { var p = Find<GameViewController>().GetCurrentPanel(); return p ? p.name : null; } }
    public static int Id(Component c) { return c.gameObject.GetInstanceID(); }
    public static Ball[] Balls(int number) { return UnityEngine.Object.FindObjectsOfType<Ball>().Where(b => b.number == number && b.name != "GoalBall" && b != Running.currentBall).ToArray(); }

    /// <summary>A ball of the game's own making, resting at x on the floor.</summary>
    public Ball Spawn(int number, float x)
    {
        var ball = Running.NewBall();
        ball.Init(number, false);
        ball.transform.position = new Vector3(x, 0, 0);
        Do($"hit {Id(ball)} Floor");
        return ball;
    }

    /// <summary>Drops the held ball where it is onto the target.</summary>
    public string Drop(string onto)
    {
        var id = Id(Held);
        return Do("tap 540 960", $"hit {id} {onto}");
    }

    /// <summary>Drops the held ball onto a ball of its number, then lets the merge throttle lapse.</summary>
    public string Merge()
    {
        return Drop(Id(Spawn(Held.number, 1)).ToString()) + Do("wait 0.25");
    }

    /// <summary>Two resting balls of a number brought into contact.</summary>
    public string Pair(int number)
    {
        return Do($"hit {Id(Spawn(number, -1))} {Id(Spawn(number, 1))}");
    }

    /// <summary>The native side reports a red envelope ready; the box's close button shows 2 s later.</summary>
    public string RedBox(string direct = "0")
    {
        return Do("send Main HandleOnRedEnvelopeReady " + direct, "wait 2");
    }
}
