using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The 2D hook level, built the way a level would build it: objects made by code, components added, fields set,
// contacts raised by SendMessage as the host's physics would.
public class HookLevelTests : System.IDisposable
{
    // The engine logs an exception thrown in a Unity message, as Unity does; here it fails the test.
    readonly List<string> errors = new List<string>();

    /// <summary>
    /// xUnit builds a new instance per test, so the host mapping and the log subscription are set
    /// again before every test.
    /// </summary>
    public HookLevelTests()
    {
        // The Player these levels reach loads its legal texts from game.example: keep that on this machine.
        Engine.HostMap["game.example"] = "127.0.0.1:9";
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception) errors.Add(condition);
    }

    /// <summary>
    /// Unsubscribes first so the process-wide log event stops reaching this instance, then fails
    /// the test if any Unity message threw.
    /// </summary>
    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Assert.Empty(errors);
    }

    /// <summary>
    /// CallerFilePath gives this source file's path at compile time; two levels up from its folder
    /// is the folder that holds Resources.
    /// </summary>
    static string Root([CallerFilePath] string file = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
    }

    static void Frames(int n, float dt = 0.02f)
    {
        for (int i = 0; i < n; i++) Engine.Frame(dt);
    }

    // The animation an entity plays now.
    static string Ani(EntityBase entity)
    {
        return (string)typeof(EntityBase).GetField("aniName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(entity);
    }

    static GameObject Child(GameObject parent, string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // A player entity in a game scene with its camera, set as Player.CurrentEntity; its hook has run Start.
    static PlayerEntity NewPlayer(Vector3 pos)
    {
        Engine.Reset();
        // The character table is static, so it is read from miner.json once and kept across tests;
        // the file's content becomes the value of datas.
        if (CharacterConfig.config == null)
        {
            CharacterConfig.config = JsonConvert.DeserializeObject<CharacterConfig>(
                "{ \"datas\":" + File.ReadAllText(Path.Combine(Root(), "Resources", "Config", "miner.json")) + "}");
        }
        Camera camera = new GameObject("GameCamera", typeof(Camera)).GetComponent<Camera>();
        camera.transform.position = new Vector3(3, 2, -1);
        ScenesManager.Ins.scene = new GameScene(0, false) { gameCamera = camera };

        // Layer 8 and the player and hook tags are set on both objects as a level would set them.
        // The progressbar child is the bar PoisonDrainsTheBarThenKills finds by name.
        GameObject go = new GameObject("player", typeof(Rigidbody2D), typeof(BoxCollider2D));
        go.tag = "player";
        go.layer = 8;
        go.transform.position = pos;
        Child(go, "progressbar", typeof(Image));
        PlayerEntity player = go.AddComponent<PlayerEntity>();
        player.Init(1, PlayerManager.Ins.Player);
        player.hook.gameObject.layer = 8;
        player.hook.gameObject.tag = "hook";
        PlayerManager.Ins.Player.CurrentEntity = player;
        // One frame runs Start on the new components, including the hook's, before any test
        // touches them.
        Engine.Frame(0.02f);
        return player;
    }

    [Fact]
    public void JoystickAimsAndTheHookPullsThePlayerToTheHit()
    {
        PlayerEntity player = NewPlayer(Vector3.zero);
        GameObject wall = new GameObject("wall", typeof(BoxCollider2D));
        wall.GetComponent<BoxCollider2D>().size = new Vector2(4, 1);
        wall.transform.position = new Vector3(0, 10, 0);
        GameObject stick = new GameObject("joystick", typeof(RectTransform));
        RectTransform content = (RectTransform)Child(stick, "content", typeof(RectTransform)).transform;
        content.sizeDelta = new Vector2(100, 100);
        Joystick joystick = stick.AddComponent<Joystick>();
        joystick.content = content;
        Engine.Frame(0.02f);

        player.Hook();
        // A 300-unit upward drag on 100 by 100 content leaves joystick.y at 100, not 300.
        joystick.OnDrag(new PointerEventData(null) { delta = new Vector2(0, 300) });
        Assert.Equal(100f, joystick.y, 3);
        player.hook.Shoot();
        string ani = null;
        // Runs up to 200 frames (4 s); ani records the animation of the first frame spent in the
        // fly state.
        for (int i = 0; i < 200 && !player.isMotionStop; i++)
        {
            Engine.Frame(0.02f);
            if (ani == null && player.currentState == EntityState.fly) ani = Ani(player);
        }

        Assert.Equal("fly", ani); // the first flying frame plays the flight
        Assert.True(player.isMotionStop);
        // The wall is 1 unit tall and centered at y 10, so its lower edge at 9.5 is where the hook
        // stops.
        Assert.Equal(new Vector3(0, 9.5f, 0), player.hook.transform.position);
        // The player ends within 1 unit of the hook, far above its start at the origin.
        Assert.True(Vector3.Distance(player.transform.position, player.hook.transform.position) <= 1f);
        Assert.True(player.transform.position.y > 8f);
    }

    [Fact]
    public void ReleasedHookFliesBackAndHides()
    {
        PlayerEntity player = NewPlayer(Vector3.zero);
        new GameObject("wall", typeof(BoxCollider2D)).transform.position = new Vector3(0, 3, 0);
        player.Hook();
        // Aims straight up at the wall 3 units above. After three frames of flight Regress calls
        // the hook back, and ten more frames let it return.
        player.dotted.Sight(new Vector2(0, 1));
        player.hook.Shoot();
        Frames(3);
        player.hook.Regress();
        Frames(10);

        Assert.False(player.hook.gameObject.activeSelf);
        Assert.False(player.hook.isEmission);
    }

    [Fact]
    public void PoisonDrainsTheBarThenKills()
    {
        PlayerEntity player = NewPlayer(Vector3.zero);
        Poison poison = new GameObject("poison", typeof(BoxCollider2D)).AddComponent<Poison>();
        poison.Lethality = 1f;
        Image bar = player.transform.Find("progressbar").GetComponent<Image>();
        // Lethality 1 over 25 frames of 0.02 s is 0.5 s of exposure, which leaves the bar near
        // half; the range gives the timing some slack.
        poison.SendMessage("OnTriggerEnter2D", player.GetComponent<BoxCollider2D>());
        Frames(25);

        Assert.True(bar.gameObject.activeSelf);
        Assert.InRange(bar.fillAmount, 0.4f, 0.6f);
        Assert.NotEqual(EntityState.death, player.currentState);

        // Thirty more frames bring exposure to 1.1 s, by which time the player is dead and the bar
        // hidden.
        Frames(30);
        Assert.Equal(EntityState.death, player.currentState);
        Assert.False(bar.gameObject.activeSelf);
    }

    [Fact]
    public void WaterDrownsThePlayerWhoStays()
    {
        PlayerEntity player = NewPlayer(Vector3.zero);
        Water water = new GameObject("water", typeof(BoxCollider2D)).AddComponent<Water>();
        water.Lethality = 1f;
        Collider2D body = player.GetComponent<BoxCollider2D>();
        water.SendMessage("OnTriggerEnter2D", body);
        // OnTriggerStay2D is raised before every frame, as physics would raise it while the body
        // stays in the water; 55 frames are 1.1 s.
        for (int i = 0; i < 55; i++)
        {
            water.SendMessage("OnTriggerStay2D", body);
            Engine.Frame(0.02f);
        }

        Assert.Equal(EntityState.death, player.currentState);
    }

    [Fact]
    public void LeavingTheWaterStopsTheCountdown()
    {
        PlayerEntity player = NewPlayer(Vector3.zero);
        Water water = new GameObject("water", typeof(BoxCollider2D)).AddComponent<Water>();
        water.Lethality = 1f;
        Collider2D body = player.GetComponent<BoxCollider2D>();
        water.SendMessage("OnTriggerEnter2D", body);
        // The player spends 0.8 s in the water and then 0.8 s out; the death that 55 staying
        // frames bring doesn't come once the exit is raised.
        Frames(40);
        water.SendMessage("OnTriggerExit2D", body);
        Frames(40);

        Assert.NotEqual(EntityState.death, player.currentState);
    }

    [Fact]
    public void ThunderballKillsOnContactAndBouncesAway()
    {
        PlayerEntity player = NewPlayer(Vector3.zero);
        GameObject ballGo = new GameObject("thunderball", typeof(Rigidbody2D), typeof(CircleCollider2D));
        ballGo.transform.position = new Vector3(0, 3, 0);
        Thunderball ball = ballGo.AddComponent<Thunderball>();
        ball.speed = 20;
        Engine.Frame(0.02f);

        // The contact point sits 0.5 above the player at the origin and below the ball at (0, 3,
        // 0). After ten frames the ball has moved up and to the left.
        ball.SendMessage("OnCollisionEnter2D", new Collision2D(player.gameObject, new ContactPoint2D(new Vector2(0, 0.5f))));
        Frames(10);

        Assert.Equal(EntityState.death, player.currentState);
        Assert.True(ballGo.transform.position.y > 3f);
        Assert.True(ballGo.transform.position.x < 0f);
    }

    [Fact]
    public void ThunderballWaitsForAContactAfterItsIntro()
    {
        NewPlayer(Vector3.zero);
        GameObject ballGo = new GameObject("thunderball", typeof(Rigidbody2D), typeof(CircleCollider2D));
        ballGo.transform.position = new Vector3(5, 3, 0);
        ballGo.AddComponent<Thunderball>().speed = 20;
        // The 40 frames last 0.8 s. With no contact raised, the ball only switches gravityScale to
        // 1 and stays where it was placed.
        Frames(40); // the intro animation ends after 0.5 s

        Assert.Equal(1f, ballGo.GetComponent<Rigidbody2D>().gravityScale);
        Assert.Equal(new Vector3(5, 3, 0), ballGo.transform.position);
    }

    [Theory]
    [InlineData(0f)]
    [InlineData(90f)] // reads back as 90.00001
    public void WrenchHoldsTheHookThenCutsTheLaser(float angle)
    {
        PlayerEntity player = NewPlayer(Vector3.zero);
        GameObject organ = new GameObject("wrench_organ", typeof(CapsuleCollider2D));
        organ.transform.position = new Vector3(2, 0, 0);
        organ.transform.eulerAngles = new Vector3(0, 0, angle);
        // The gem is built as organ, then wrench, then baoshi_1, and it is that object the hook
        // follows once it enters.
        GameObject gem = Child(Child(organ, "wrench"), "baoshi_1");
        Laser laser = new GameObject("laser").AddComponent<Laser>();
        Wrench wrench = organ.AddComponent<Wrench>();
        wrench.laser = laser;
        Engine.Frame(0.02f);

        wrench.SendMessage("OnTriggerEnter2D", player.hook.GetComponent<CircleCollider2D>());
        Assert.False(player.hook.isMove);
        Assert.Same(gem, player.hook.Follow);
        Assert.True(laser.gameObject.activeSelf);

        // 30 frames are 0.6 s, after which the laser is off and the organ's collider is disabled.
        Frames(30);
        Assert.False(laser.gameObject.activeSelf);
        Assert.False(organ.GetComponent<CapsuleCollider2D>().enabled);
    }

    [Fact]
    public void RescueTargetIsHuggedAfterTheCameraZooms()
    {
        PlayerEntity player = NewPlayer(new Vector3(-5, 0, 0));
        GameObject chick = new GameObject("chick", typeof(Rigidbody2D), typeof(BoxCollider2D));
        RescueEntity rescue = chick.AddComponent<RescueEntity>();
        player.rescue = rescue;
        Engine.Frame(0.02f);

        // The player starts 5 units left of the chick at the origin. Contact freezes the chick and
        // readies the hug. The 60 frames (1.2 s) let the camera zoom below size 2 and center on
        // the chick before the hug state.
        rescue.SendMessage("OnTriggerEnter2D", player.GetComponent<BoxCollider2D>());
        Assert.Equal(EntityState.readyHug, player.currentState);
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, chick.GetComponent<Rigidbody2D>().constraints);
        Frames(60);

        Camera camera = ((GameScene)ScenesManager.Ins.scene).gameCamera;
        Assert.Equal(EntityState.hug, player.currentState);
        Assert.True(camera.orthographicSize < 2f);
        Assert.True(Vector2.Distance(camera.transform.position, chick.transform.position) <= 0.05f);
    }

    [Fact]
    public void LevelInitPlacesItAndDullHidesOneGroupAtATime()
    {
        Engine.Reset();
        GameObject level = new GameObject("level");
        level.transform.position = new Vector3(5, 5, 0);
        Child(level, "front");
        Child(level, "back");
        GameObject start = Child(level, "Start");
        GameObject startMark = Child(start, "mark");
        start.transform.localPosition = new Vector3(-2, 0, 0);
        GameObject endMark = Child(Child(level, "End"), "mark");
        GameObject props = Child(level, "Props");
        Child(level, "walls");
        GameObject[] groups = Enumerable.Range(0, 3).Select(i => Child(props, "group" + i, typeof(OriganGroup))).ToArray();
        LevelObject lo = level.AddComponent<LevelObject>();

        // Init scales only x by 1.5. StartPos is the Start child's local offset times that scale,
        // -2 × 1.5 = -3, not its world position of (2, 5, 0).
        lo.Init(1.5f);
        Assert.Equal(new Vector3(1.5f, 1, 0), level.transform.localScale);
        Assert.Equal(new Vector3(-3f, 0, 0), lo.StartPos);
        Assert.False(startMark.activeSelf);
        Assert.False(endMark.activeSelf);

        // Each Dull call leaves exactly one of the three groups hidden; the count stays at one
        // after a second call.
        lo.Dull();
        Assert.Equal(1, groups.Count(g => !g.activeSelf));
        lo.Dull();
        Assert.Equal(1, groups.Count(g => !g.activeSelf));
    }
}
