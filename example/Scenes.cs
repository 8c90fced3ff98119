// The two scenes of the build settings (0 = Loading, 1 = Game), built in code in place of Unity's scene
// files: only what the scripts look up or bind, named as they name it. Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EpicToonFX;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds each scene from plain GameObjects when Engine calls Loading or Game. UI is positioned in
/// screen pixels from the current Screen size, and world objects in world units. Node and Ui create
/// and place objects; Label, Button, Row, Panel and Switch add typed components and wire serialized
/// fields and click listeners directly, and Set reaches private base-class fields by reflection.
/// Panel and Row keep their layout state in the hierarchy itself: a panel's index is its order of
/// creation in the view's list, and a row's height comes from how many children its panel already
/// has.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Both properties read Screen on every use, so the layout follows whatever size the Host
    /// passed to Engine.Reset before the scene was built.
    /// </summary>
    static float W { get { return Screen.width; } }
    static float H { get { return Screen.height; } }

    public static void Loading()
    {
        Node("Main Camera", null, typeof(Camera)).transform.position = new Vector3(0, 0, -10);
        var canvas = Ui("Canvas", null, W / 2, H / 2, W, H, typeof(Canvas));
        // The bar starts at width 0 and 600 pixels below the centre; Board prints its width to
        // show loading progress.
        var bar = Ui("ProgressBar", canvas, W / 2, H / 2 - 600, 0, 40, typeof(Image));
        Node("Loading", null, typeof(Loading)).GetComponent<Loading>().progressBar = bar.GetComponent<Image>();
    }

    public static void Game()
    {
        Node("Main Camera", null, typeof(Camera), typeof(CameraController)).transform.position = new Vector3(0, 0, -10);
        Node("GameManager", null, typeof(GameManager));

        var settings = Node("Game", null, typeof(Game), typeof(GameSettings), typeof(AudioSource));
        var game = settings.GetComponent<Game>();
        var gameSettings = settings.GetComponent<GameSettings>();
        // Numbers are paired with rates in order: 2 gets 30, 4 gets 25, 8 gets 20, 16 gets 15 and
        // 32 gets 10.
        gameSettings.ballParams = new[] { 2, 4, 8, 16, 32 }.Zip(new float[] { 30, 25, 20, 15, 10 },
            (n, r) => new BallParams { number = n, rate = r }).ToList();
        // There are thirteen square 128-pixel sprites named by powers of two: i = 1 gives "2" and
        // i = 13 gives "8192".
        gameSettings.ballSprites = Enumerable.Range(1, 13).Select(i => Sprite((1 << i).ToString(), 128)).ToList();
        gameSettings.sfx = new List<SFX> { new SFX { name = "Combine", audioClip = new AudioClip { name = "Combine" } } };
        gameSettings.physicMaterial = new PhysicMaterial();

        var world = Node("World", null, typeof(World)).GetComponent<World>();
        var effect = Node("CombineEffect", world.transform);
        Node("Light", effect.transform, typeof(Light), typeof(ETFXLightFade));
        Node("Sound", effect.transform, typeof(AudioSource), typeof(ETFXPitchRandomizer));
        // The effect is deactivated after its children are attached, so the whole subtree stays
        // hidden until something enables it.
        effect.SetActive(false);
        world.combineEffect = effect;
        world.goalPoint = Node("GoalPoint", world.transform, new Vector3(-2, 4.5f, 0)).transform;
        world.deathLine = Node("DeathLine", world.transform, new Vector3(0, GameSettings.k_DeathHeight, 0)).transform;
        world.floatBall = Node("FloatBall", world.transform, new Vector3(2, 2, 0), typeof(FloatBall), typeof(SphereCollider));
        world.floatBall.SetActive(false);
        world.colorBallSprite = Sprite("Colorball", 128);
        world.hammer = Node("Hammer", world.transform, new Vector3(2, -2, -1), typeof(SpriteRenderer));
        world.hammer.SetActive(false);

        // One wall is built for each side, at x = -3.06 and x = 3.06, on the Border layer; each is
        // 0.5 thick and 20 tall, enclosing the floor.
        foreach (var side in new[] { -1, 1 })
        {
            var wall = Node(side < 0 ? "LeftWall" : "RightWall", null, new Vector3(side * 3.06f, 0, 0), typeof(BoxCollider));
            wall.layer = LayerMask.NameToLayer("Border");
            wall.GetComponent<BoxCollider>().size = new Vector3(0.5f, 20, 10);
        }
        // The floor sits at y = -4.5 and is 6 wide, which spans the gap between the walls.
        Node("Floor", null, new Vector3(0, -4.5f, 0), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(6, 0.5f, 10);
        Node("RedEnvelope", null, new Vector3(-2, 2, 0), typeof(RedEnvelope), typeof(BoxCollider));

        var prefab = Node("Ball", null, new Vector3(0, 4.5f, 0), typeof(Ball), typeof(Rigidbody));
        // All rigidbody motion is frozen on the prefab, so every clone also starts frozen.
        prefab.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        var ball = prefab.GetComponent<Ball>();
        ball.ballSpriteRenderer = Node("Sprite", prefab.transform, typeof(SpriteRenderer), typeof(Animation)).GetComponent<SpriteRenderer>();
        ball.shadownSpriteRenderer = Node("Shadow", prefab.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        ball.shadownSpriteRenderer.sprite = Sprite("Shadow", 64);
        Node("Text", prefab.transform, typeof(Text));
        // This must come before any clone: it takes the prefab's components out of Engine's live
        // list, so the prefab never wakes, updates, answers clicks or is destroyed on a scene
        // load.
        Engine.MakePrefab(prefab);
        game.ballPrefab = prefab;
        game.worldNode = world.transform;
        // The current ball is a copy of the prefab placed under World. It is then moved one unit
        // toward the camera (z = -1) so that it is drawn and picked in front of the other balls.
        game.currentBall = UnityEngine.Object.Instantiate(ball, world.transform);
        game.currentBall.name = "CurrentBall";
        game.currentBall.transform.position += new Vector3(0, 0, -1);
        game.line = Node("Line", null, new Vector3(0, 4.5f, 1.5f), typeof(SpriteRenderer));

        // The canvas is centred and full-screen, so each child's pixel position is an absolute
        // screen position.
        var canvas = Ui("Canvas", null, W / 2, H / 2, W, H, typeof(Canvas), typeof(GraphicRaycaster), typeof(GameViewController));
        world.uiCanvas = canvas.GetComponent<Canvas>();
        Node("EventSystem", null, typeof(EventSystem));
        var view = canvas.GetComponent<GameViewController>();
        Ui("Exclude", canvas, W / 2, H / 2, W, H, typeof(Image));

        // The top band is centred at H - 200 and is 400 tall, so on a 1920-pixel screen it covers
        // y 1520 to 1920.
        var top = Ui("Top", canvas, W / 2, H - 200, W, 400);
        view.scoreText = Label("ScoreText", top, W / 2, H - 80);
        view.scoreTextOutline = Label("ScoreTextOutline", top, W / 2, H - 80);
        view.bestScoreText = Label("BestScoreText", top, W / 2, H - 140);
        view.balanceText = Label("BalanceText", top, W - 200, H - 80);
        view.levelText = Label("LevelText", top, 150, H - 80);
        view.totalScoreText = Label("TotalScoreText", top, W / 2, H - 200);
        view.fullFillRectTransform = Ui("ExpBar", top, W / 2, H - 260, 600, 30);
        // The fill is a child of the ExpBar and has the same 600 by 30 size and centre.
        view.fullFillBar = Ui("Fill", view.fullFillRectTransform, W / 2, H - 260, 600, 30, typeof(Image));
        Button("SetupBtn", top, W - 100, H - 340, view.HandleOnClickSetup);
        Button("WithdrawBtn", top, W - 250, H - 340, view.HandleOnClickWithdraw);
        Button("RefreshBtn", top, 100, H - 340, view.HandleOnClickRefresh);

        var body = Ui("Body", canvas, W / 2, H / 2, W, H - 800);
        view.scroller = Ui("Scroller", body, W / 2, H - 500, 800, 60, typeof(UEvent)).gameObject;
        Label("Text", view.scroller.transform, W / 2, H - 500);
        // Invoking the scroller's event hides the scroller itself.
        view.scroller.GetComponent<UEvent>().unityEvent = Event(() => view.scroller.SetActive(false));

        var bottom = Ui("Bottom", canvas, W / 2, 100, W, 200);
        // Button returns the button's transform, so each amount label becomes a child drawn on its
        // own button.
        view.colorfulBallAmountText = Label("Amount", Button("ColorfulBallBtn", bottom, W / 2 - 150, 100, view.HandleOnClickColorfulBall), W / 2 - 150, 100);
        view.hammerAmountText = Label("Amount", Button("HammerBtn", bottom, W / 2 + 150, 100, view.HandleOnClickHammer), W / 2 + 150, 100);
        // These three fields are private to the ViewController base class, so they can only be set
        // through Set.
        Set(view, "m_Top", top.gameObject);
        Set(view, "m_Body", body.gameObject);
        Set(view, "m_Bottom", bottom.gameObject);

        // The order of Panel calls fixes each panel's index in view.panels: Lose 0, Won 1, LevelUp
        // 2, RedBox 3, RedBoxResult 4, Withdraw 5, Restart 6, Setup 7. Reordering these calls
        // changes those indexes.
        var lose = Panel<LoseViewController>(canvas, view);
        lose.scoreText = Row<TextMeshProUGUI>(lose, "Score");
        lose.scoreShadowText = Row<TextMeshProUGUI>(lose, "ScoreShadow");
        lose.bestText = Row<TextMeshProUGUI>(lose, "Best");
        Row<Button>(lose, "GiveUpBtn", lose.HandleOnClickGiveUpBtn);
        Row<Button>(lose, "ReviveBtn", lose.HandleOnClickReviveBtn);

        var won = Panel<WonViewController>(canvas, view);
        won.scoreText = Row<TextMeshProUGUI>(won, "Score");
        won.scoreShadowText = Row<TextMeshProUGUI>(won, "ScoreShadow");
        won.bestText = Row<TextMeshProUGUI>(won, "Best");
        Row<Button>(won, "ConfirmBtn", won.HandleOnClickConfirmBtn);

        var levelUp = Panel<LevelUpViewController>(canvas, view);
        levelUp.levelNumber = Row<TextMeshProUGUI>(levelUp, "Level");
        levelUp.levelNumberShadow = Row<TextMeshProUGUI>(levelUp, "LevelShadow");
        Row<Button>(levelUp, "ConfirmBtn", levelUp.HandleOnClickConfirmBtn);

        var redBox = Panel<RedBoxViewController>(canvas, view);
        Row<Button>(redBox, "OpenBtn", redBox.HandleOnClickOpenRedBox);
        redBox.closeBtn = Row<Button>(redBox, "CloseBtn", redBox.HandleOnClickCloseRedBox).gameObject;

        var result = Panel<RedBoxResultController>(canvas, view);
        result.balanceText = Row<TextMeshProUGUI>(result, "Balance");
        result.amountText = Row<TextMeshProUGUI>(result, "Amount");
        result.tipText = Row<TextMeshProUGUI>(result, "Tip");
        Row<Button>(result, "WithdrawBtn", result.HandleOnClickWithdrawBtn);
        Row<Button>(result, "CloseBtn", result.HandleOnClickCloseBtn);

        var withdraw = Panel<WithdrawViewController>(canvas, view);
        withdraw.username = Row<TextMeshProUGUI>(withdraw, "UserName");
        withdraw.tip = Row<TextMeshProUGUI>(withdraw, "Tip");
        withdraw.selects = new List<GameObject>();
        foreach (var price in new[] { "Price1", "Price2", "Price3" })
        {
            // The variable is declared before Row so the click lambda can capture it; it is
            // assigned once Row returns. Each loop pass gets its own variable, so each price
            // button passes itself.
            Button option = null;
            option = Row<Button>(withdraw, price, () => withdraw.HandleOnClickPrice(option));
            // The marker is a child of the option, not of the panel, so it does not move later
            // rows down.
            var marker = Ui("Marker", option.transform, option.transform.position.x + 300, option.transform.position.y, 60, 60, typeof(UEvent), typeof(Image));
            // Only Price1's marker starts visible.
            marker.gameObject.SetActive(price == "Price1");
            withdraw.selects.Add(option.gameObject);
        }
        Row<Button>(withdraw, "WithdrawBtn", withdraw.HandleOnClickWithdraw);
        Row<Button>(withdraw, "RecordsBtn", withdraw.HandleOnClickRecords);
        Row<Button>(withdraw, "CloseBtn", withdraw.HandleOnClickClose);

        var restart = Panel<RestartViewController>(canvas, view);
        restart.scoreText = Row<TextMeshProUGUI>(restart, "Score");
        restart.scoreShadowText = Row<TextMeshProUGUI>(restart, "ScoreShadow");
        restart.bestText = Row<TextMeshProUGUI>(restart, "Best");
        Row<Button>(restart, "CloseBtn", restart.HandleOnClickCloseBtn);
        Row<Button>(restart, "ConfirmBtn", restart.HandleOnClickConfirmBtn);

        var setup = Panel<SetupViewController>(canvas, view);
        setup.musicBtn = Switch(Row<Button>(setup, "MusicBtn", setup.HandleOnClickMusicBtn));
        setup.soundBtn = Switch(Row<Button>(setup, "SoundBtn", setup.HandleOnClickSoundBtn));
        setup.vibrateBtn = Switch(Row<Button>(setup, "VibrateBtn", setup.HandleOnClickVibrateBtn));
        Row<Button>(setup, "QuitBtn", setup.HandleOnClickQuit);
        Row<Button>(setup, "CloseBtn", setup.HandleOnClickCloseBtn);
    }

    static GameObject Node(string name, Transform parent, params Type[] components)
    {
        // Without an explicit position, a node is placed at its parent's world position, or at the
        // origin when it has no parent.
        return Node(name, parent, parent == null ? Vector3.zero : parent.position, components);
    }

    static GameObject Node(string name, Transform parent, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name, components);
        // The parent is set before the position, so the position given is a world position, not
        // one relative to the parent.
        go.transform.SetParent(parent);
        go.transform.position = position;
        return go;
    }

    /// <summary>A UI object; its position is its centre in screen pixels.</summary>
    static RectTransform Ui(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
    {
        // The cast works only because the GameObject is given a RectTransform as its transform
        // when the type list names one.
        var rect = (RectTransform)Node(name, parent, new Vector3(x, y, 0), components.Append(typeof(RectTransform)).ToArray()).transform;
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    static TextMeshProUGUI Label(string name, Transform parent, float x, float y)
    {
        // Every label is 400 by 50 pixels, centred on its point.
        return Ui(name, parent, x, y, 400, 50, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
    }

    static Transform Button(string name, Transform parent, float x, float y, UnityAction onClick)
    {
        // Every button is a 120-pixel square with an Image and a Button, and onClick is its only
        // listener.
        var rect = Ui(name, parent, x, y, 120, 120, typeof(Image), typeof(Button));
        rect.GetComponent<Button>().onClick.AddListener(onClick);
        return rect;
    }

    static UnityEvent Event(UnityAction action)
    {
        var unityEvent = new UnityEvent();
        unityEvent.AddListener(action);
        return unityEvent;
    }

    static Sprite Sprite(string name, float size)
    {
        return new Sprite { name = name, rect = new Rect(0, 0, size, size) };
    }

    static void Set(object target, string field, object value)
    {
        // A misspelt field name makes GetField return null, and SetValue then throws a null
        // reference exception while the scene is being built.
        typeof(ViewController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>An inactive full-screen panel named after its controller's place in the list.</summary>
    static T Panel<T>(Transform canvas, GameViewController view) where T : Component
    {
        // The panel name strips "ViewController" and then "Controller": LoseViewController becomes
        // "LosePanel" and RedBoxResultController becomes "RedBoxResultPanel".
        var name = typeof(T).Name.Replace("ViewController", "").Replace("Controller", "") + "Panel";
        var panel = Ui(name, canvas, W / 2, H / 2, W, H, typeof(Image), typeof(T)).gameObject;
        panel.SetActive(false);
        // The first panel built creates the list if the view has none yet.
        view.panels = view.panels ?? new List<GameObject>();
        view.panels.Add(panel);
        return panel.GetComponent<T>();
    }

    /// <summary>The panel's next row, from the top down: a text, or a button that calls onClick.</summary>
    static T Row<T>(Component panel, string name, UnityAction onClick = null) where T : Component
    {
        // On a 1920-pixel screen the first row is at y 1460, the second at 1330, and each further
        // row 130 pixels lower. This counts every child already on the panel, not only rows.
        var y = H / 2 + 500 - 130 * (panel.transform.childCount);
        var rect = onClick == null ? Label(name, panel.transform, W / 2, y).transform : Button(name, panel.transform, W / 2, y, onClick);
        return rect.GetComponent<T>();
    }

    static SwitchBtn Switch(Button button)
    {
        var switchBtn = button.gameObject.AddComponent<SwitchBtn>();
        switchBtn.canvasGroup = button.gameObject.AddComponent<CanvasGroup>();
        // The Color image is a 100-pixel square centred on the button.
        switchBtn.colorImage = Ui("Color", button.transform, button.transform.position.x, button.transform.position.y, 100, 100, typeof(Image)).GetComponent<Image>();
        return switchBtn;
    }
}
