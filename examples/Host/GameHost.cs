// The host: does Unity's part for the game's scripts (folders, settings, the start object, frames, the
// player's input). It is not the game; the game is src/, started through Main.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameHost
{
    public const float FrameTime = 1f / 30f;

    /// <summary>Real milliseconds slept after each frame: FrameTime for play, less for tests.</summary>
    public int FrameSleepMs = 33;
    public string ServerUrl;
    public GameServer.GameServerApp Server;
    public PkServer.PkServerApp PkServer;

    public GameHost(string dataDir, string resourcesDir, string serverUrl = null)
    {
        Directory.CreateDirectory(dataDir);
        Engine.PersistentDataPath = dataDir;
        Engine.DataPath = dataDir;
        Engine.StreamingAssetsPath = dataDir;
        Engine.ResourcesPath = resourcesDir;
        ServerUrl = serverUrl;
        // The PK link's reader holds a pool thread and each heartbeat waits on another for its reply,
        // which needs more pool work: a small pool would hold the game's HTTP answers back.
        int workers, io;
        ThreadPool.GetMinThreads(out workers, out io);
        ThreadPool.SetMinThreads(Math.Max(workers, 16), io);
        PkServer = new PkServer.PkServerApp();
        PkServer.Start();
        StartClient.serverHost = "127.0.0.1";
        StartClient.serverPort = PkServer.TcpPort;
        if (ServerUrl == null)
        {
            Server = new GameServer.GameServerApp(resourcesDir);
            Server.RpcEndpoint = "127.0.0.1:" + PkServer.UdpPort;
            ServerUrl = Server.Start(0);
        }
        var uri = new Uri(ServerUrl);
        Engine.HostMap["game.example"] = uri.Host + ":" + uri.Port;
        APP.Ins.httpAddress = new HttpServerAddress(ServerUrl);
        MainTest.serverUrl = ServerUrl;
    }

    /// <summary>Puts the start script on a GameObject, as the first scene would.</summary>
    public void Start()
    {
        new GameObject("Main").AddComponent<Main>();
    }

    public void Frame()
    {
        Engine.Frame(FrameTime);
        Physics();
        if (FrameSleepMs > 0)
        {
            Thread.Sleep(FrameSleepMs);
        }
    }

    /// <summary>Colliders closer than this touch, for the host's trigger physics.</summary>
    public float TriggerRadius = 1f;
    private HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

    /// <summary>
    /// The host's physics: two active colliders closer than TriggerRadius touch; each object gets OnTriggerEnter,
    /// OnTriggerStay and OnTriggerExit with the other's collider, as Unity's triggers do.
    /// </summary>
    private void Physics()
    {
        List<Collider> colliders = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Collider>())
            .Where(c => c.enabled).ToList();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                if (Vector3.Distance(colliders[i].transform.position, colliders[j].transform.position) < TriggerRadius)
                {
                    now.Add((colliders[i], colliders[j]));
                }
            }
        }
        foreach (var pair in now)
        {
            Trigger(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
        }
        foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1 != null && p.Item2 != null))
        {
            Trigger(pair, "OnTriggerExit");
        }
        touching = now;
    }

    private static void Trigger((Collider, Collider) pair, string message)
    {
        pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
        pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
    }

    public void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += FrameTime)
        {
            Frame();
        }
    }

    /// <summary>Runs frames until the condition holds; false when the time is up first.</summary>
    public bool RunUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += FrameTime)
        {
            if (condition())
            {
                return true;
            }
            Frame();
        }
        return condition();
    }

    public void Stop()
    {
        if (Server != null)
        {
            Server.Stop();
        }
        PkServer.Stop();
    }

    /// <summary>
    /// One line of player input: press|tap PATH, drag PATH TARGET, type PATH TEXT, key KEYCODE, wait SECONDS,
    /// show [FILTER], spawn TYPE [NAME], send PATH MESSAGE. Returns what to print.
    /// </summary>
    public string Execute(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return "";
        }
        string arg1 = parts.Length > 1 ? parts[1] : "";
        string arg2 = parts.Length > 2 ? parts[2] : "";
        switch (parts[0])
        {
            case "press":
            case "tap":
                return Tap(Need(arg1));
            case "drag":
                return Drag(Need(arg1), Need(arg2));
            case "type":
                string[] rest = (arg1 + " " + arg2).Split(new[] { ' ' }, 2);
                InputField field = Need(rest[0]).GetComponent<InputField>();
                field.text = rest.Length > 1 ? rest[1] : "";
                return "typed into " + rest[0];
            case "key":
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg1));
                Frame();
                return "key " + arg1;
            case "wait":
                Run(float.Parse(arg1, System.Globalization.CultureInfo.InvariantCulture));
                return "";
            case "show":
                return Show(arg1 + (arg2 == "" ? "" : " " + arg2));
            case "spawn":
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(arg1)).FirstOrDefault(t => t != null);
                if (type == null)
                {
                    return "no type " + arg1;
                }
                new GameObject(arg2 == "" ? arg1 : arg2).AddComponent(type);
                return "spawned " + arg1;
            case "send":
                Need(arg1).SendMessage(arg2, null, SendMessageOptions.DontRequireReceiver);
                return "sent " + arg2;
            default:
                return "unknown command: " + parts[0];
        }
    }

    private GameObject Need(string path)
    {
        GameObject go = Find(path);
        if (go == null)
        {
            throw new ArgumentException("nothing active at " + path);
        }
        return go;
    }

    private string Tap(GameObject go)
    {
        Button button = Components<Button>(go).FirstOrDefault();
        if (button != null)
        {
            if (!button.interactable)
            {
                return PathOf(go) + " is not interactable";
            }
            button.onClick.Invoke();
            return "pressed " + PathOf(go);
        }
        var handlers = Components<IPointerClickHandler>(go).ToList();
        foreach (var handler in handlers)
        {
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        }
        if (handlers.Count == 0)
        {
            Point(go);
            go.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
        }
        return "tapped " + PathOf(go);
    }

    /// <summary>The host's physics for a drag: press on the object, its trigger meets the target's collider, release.</summary>
    private string Drag(GameObject go, GameObject target)
    {
        Point(go);
        go.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
        Frame();
        Collider collider = Components<Collider>(target).FirstOrDefault() ?? target.AddComponent<Collider>();
        go.SendMessage("OnTriggerEnter", collider, SendMessageOptions.DontRequireReceiver);
        Frame();
        go.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
        Frame();
        return "dragged " + PathOf(go) + " onto " + PathOf(target);
    }

    /// <summary>The pointer goes to where the object is on screen.</summary>
    private static void Point(GameObject go)
    {
        Engine.MousePosition = Camera.main.WorldToScreenPoint(go.transform.position);
    }

    private static IEnumerable<T> Components<T>(GameObject go)
    {
        return go.GetComponents<Component>().OfType<T>();
    }

    /// <summary>
    /// The first active object whose name is the path's last part and whose ancestors hold the other parts in order;
    /// "PATH#N" takes the N-th such object.
    /// </summary>
    public static GameObject Find(string path)
    {
        int hash = path.LastIndexOf('#');
        int skip = hash > 0 ? int.Parse(path.Substring(hash + 1)) - 1 : 0;
        string[] names = (hash > 0 ? path.Substring(0, hash) : path).Split('/');
        foreach (GameObject root in Engine.Roots)
        {
            GameObject found = Find(root.transform, names, ref skip);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static GameObject Find(Transform t, string[] names, ref int skip)
    {
        if (!t.gameObject.activeSelf)
        {
            return null;
        }
        if (t.name == names[names.Length - 1] && Matches(t.parent, names, names.Length - 2) && skip-- == 0)
        {
            return t.gameObject;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject found = Find(t.GetChild(i), names, ref skip);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static bool Matches(Transform t, string[] names, int index)
    {
        for (; index >= 0 && t != null; t = t.parent)
        {
            if (t.name == names[index])
            {
                index--;
            }
        }
        return index < 0;
    }

    public static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            path = t.name + "/" + path;
        }
        return path;
    }

    /// <summary>What is on screen: each active text, by path, whose path holds the filter.</summary>
    public static string Show(string filter)
    {
        var sb = new StringBuilder();
        foreach (GameObject root in Engine.Roots)
        {
            Show(root.transform, filter.Trim(), sb);
        }
        return sb.ToString();
    }

    private static void Show(Transform t, string filter, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        Text text = Components<Text>(t.gameObject).FirstOrDefault();
        string path = PathOf(t.gameObject);
        if (text != null && !string.IsNullOrEmpty(text.text) && path.Contains(filter))
        {
            sb.AppendLine(path + ": " + text.text.Replace("\n", " "));
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Show(t.GetChild(i), filter, sb);
        }
    }
}
