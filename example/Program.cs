// The host: what Unity and the phone do around the scripts. It sets the screen, calls the
// RuntimeInitializeOnLoadMethod methods, loads scene 0 and then runs one typed command a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AnyThinkAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Each construction restores the game's statics to a first-load state by writing back a snapshot
/// of every static field in the game's assembly that is neither const nor readonly; the snapshot is
/// taken by the first Host. The constructor then re-registers the scene builders so that index 0 is
/// Loading and index 1 is Game. Main sizes the screen from its numeric arguments and passes each
/// input line to Command. Command's cases drive the Engine pointer, contacts, remote values and ad
/// fill, and most then advance one frame. Find resolves a target, Tap spreads a press and a release
/// over two frames, Hit fakes a resting contact, and Board prints the visible state.
/// </summary>
public class Host
{
    /// <summary>
    /// Filled once per process and reused by every later Host, so each new Host starts from the
    /// values the statics had when the assembly first loaded, not from where the previous run left
    /// them.
    /// </summary>
    static Dictionary<FieldInfo, object> s_Statics;

    /// <summary>A fresh start, as a new process: the game's statics as first loaded, the engine reset.</summary>
    public Host(int width = 1080, int height = 1920, float safeBottom = 0, float safeTop = 0, string prefsPath = null)
    {
        var types = typeof(Game).Assembly.GetTypes();
        // Const fields have no storage to write, and readonly statics cannot be rewritten through
        // reflection, so only writable fields are captured and restored.
        s_Statics = s_Statics ?? types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        foreach (var field in s_Statics)
        {
            field.Key.SetValue(null, field.Value);
        }
        Engine.Reset(width, height, safeBottom, safeTop, prefsPath);
        ATSDKAPI.Fill = true;
        // Clearing first keeps Loading at index 0 and Game at index 1 when a second Host is built
        // in the same process; without it the builders would be appended again after the old ones.
        Engine.Scenes.Clear();
        Engine.Scenes.Add(Scenes.Loading);
        Engine.Scenes.Add(Scenes.Game);
        // Every such method runs with no arguments before scene 0 loads, whatever load type its
        // attribute names, in the order reflection returns them.
        foreach (var method in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
        {
            method.Invoke(null, null);
        }
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        // Any non-numeric argument throws here. With "720 1280" the screen is 720 by 1280 with no
        // safe margins, and "720 1280 40 80" also sets a bottom margin of 40 and a top margin of
        // 80. A single argument, or three, leaves the parts it cannot complete at their defaults.
        var n = args.Select(float.Parse).ToArray();
        var host = new Host(n.Length > 1 ? (int)n[0] : 1080, n.Length > 1 ? (int)n[1] : 1920, n.Length > 3 ? n[2] : 0,
            n.Length > 3 ? n[3] : 0, Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"));
        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            host.Command(line);
        }
    }

    /// <summary>Runs one host command; each runs at least one frame.</summary>
    public void Command(string line)
    {
        // The line is split into at most four parts, so the fourth keeps its inner spaces: "send
        // Canvas SetText hello world" gives a[3] = "hello world". Repeated spaces produce no empty
        // parts.
        var a = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // A blank line and an unknown command return before running any frame.
            switch (a.Length == 0 ? "" : a[0])
            {
                case "":
                    return;
                case "wait":
                    // Seconds are converted to frames at 60 per second, with at least one frame:
                    // "wait 0.5" runs 30 frames, and both "wait 0" and "wait 0.001" run 1.
                    for (int i = Math.Max(1, (int)Math.Round(float.Parse(a[1]) * 60)); i > 0; i--) Engine.Frame();
                    return;
                case "touch":
                    Engine.Press(float.Parse(a[1]), float.Parse(a[2]));
                    break;
                case "drag":
                    Engine.Drag(float.Parse(a[1]), float.Parse(a[2]));
                    break;
                case "release":
                    Engine.Release();
                    break;
                case "tap":
                    Tap(new Vector3(float.Parse(a[1]), float.Parse(a[2]), 0));
                    return;
                case "click":
                    var target = Find(a[1]).transform;
                    // UI objects are placed in screen pixels, so their position is tapped as it
                    // is; other objects are projected through the main camera first.
                    Tap(target is RectTransform ? target.position : Camera.main.WorldToScreenPoint(target.position));
                    return;
                case "hit":
                    Hit(Find(a[1]), Find(a[2]));
                    break;
                case "send":
                    Find(a[1]).SendMessage(a[2], a.Length > 3 ? a[3] : "");
                    break;
                case "remote":
                    Engine.Remote(a[1], int.Parse(a[2]));
                    break;
                case "answer":
                    Engine.Answer(a[1], a[2]);
                    break;
                case "ads":
                    ATSDKAPI.Fill = a[1] == "on";
                    break;
                case "seed":
                    Random.InitState(int.Parse(a[1]));
                    break;
                case "board":
                    Engine.Frame();
                    Board();
                    return;
                default:
                    Console.WriteLine("unknown command: " + a[0]);
                    return;
            }
            // Cases that break end here with one frame; cases that return have already run their
            // own frames, or none.
            Engine.Frame();
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("error: " + e.Message);
        }
    }

    /// <summary>
    /// Press and release fall on separate frames because Frame picks the pressed collider on the
    /// down frame and sends OnMouseUp and OnMouseUpAsButton on the up frame.
    /// </summary>
    static void Tap(Vector3 point)
    {
        Engine.Press(point.x, point.y);
        Engine.Frame();
        Engine.Release();
        Engine.Frame();
    }

    /// <summary>A ball by id, else an active object by name or path.</summary>
    static GameObject Find(string target)
    {
        // A target that parses as an integer, including a negative one, is treated as a ball's
        // instance id as printed by "board", never as an object name.
        var go = int.TryParse(target, out var id)
            ? Object.FindObjectsOfType<Ball>().Select(b => b.gameObject).FirstOrDefault(g => g.GetInstanceID() == id)
            : GameObject.Find(target);
        return go ?? throw new ArgumentException("no object " + target);
    }

    /// <summary>Physics: a comes to rest on top of b, touching it, and the contact is made.</summary>
    static void Hit(GameObject a, GameObject b)
    {
        var below = b.GetComponentInChildren<Collider>(true).bounds;
        var position = a.transform.position;
        // The x of a changes only if it lies outside b's horizontal extent. If b is centred at x 0
        // with extent 0.5, an a at x 2 moves to x 0, while an a at x 0.3 stays where it is.
        if (Math.Abs(position.x - below.center.x) > below.extents.x)
        {
            position.x = below.center.x;
        }
        // If b's top is at y 1 and a's half-height is 0.4, a is placed at y 1.4. That rests a's
        // bottom on b's top only when a's collider is centred on its transform.
        position.y = below.max.y + a.GetComponentInChildren<Collider>(true).bounds.extents.y;
        a.transform.position = position;
        Engine.Touch(a, b);
    }

    static void Board()
    {
        // Index 0 is labelled Loading and any other index Game.
        Console.WriteLine("scene " + Engine.Scene + (Engine.Scene == 0 ? " Loading" : " Game"));
        var loading = Object.FindObjectOfType<Loading>();
        if (loading)
        {
            Console.WriteLine("progress bar width " + loading.progressBar.rectTransform.sizeDelta.x);
        }
        var view = Object.FindObjectOfType<GameViewController>();
        if (view)
        {
            Console.WriteLine("panel " + (view.GetCurrentPanel() ? view.GetCurrentPanel().name : "none"));
        }
        foreach (var graphic in Object.FindObjectsOfType<Graphic>().Where(g => g.enabled && g.GetComponentInParent<Canvas>()))
        {
            var text = graphic is Text t ? t.text : graphic is TextMeshProUGUI tmp ? tmp.text : null;
            if (text != null)
            {
                Console.WriteLine("text " + graphic.gameObject.path + ": " + text);
            }
        }
        foreach (var ball in Object.FindObjectsOfType<Ball>())
        {
            var p = ball.transform.position;
            // Screen coordinates are rounded to whole pixels so they can be passed straight to
            // "tap".
            var s = Camera.main.WorldToScreenPoint(p);
            Console.WriteLine($"ball {ball.gameObject.GetInstanceID()} {ball.name} {ball.number} world {p} screen ({s.x:0}, {s.y:0})");
        }
    }
}
