// Engine stand-in (Unity is not rebuilt): the host API, object registry, Unity messages and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DOTween")]

namespace UnityEngine
{
    /// <summary>The host's handle on the engine stand-in: folders, settings and one call a frame.</summary>
    public static partial class Engine
    {
        static string s_Persistent, s_Data, s_Streaming, s_Resources;
        static string Folder(string path, string def)
        {
            string p = path ?? Path.Combine(Directory.GetCurrentDirectory(), def);
            Directory.CreateDirectory(p);
            return p;
        }
        public static string PersistentDataPath { get => Folder(s_Persistent, "PersistentData"); set => s_Persistent = value; }
        public static string DataPath { get => Folder(s_Data, "Data"); set => s_Data = value; }
        public static string StreamingAssetsPath { get => Folder(s_Streaming, "StreamingAssets"); set => s_Streaming = value; }
        public static string ResourcesPath { get => s_Resources ?? Path.Combine(Directory.GetCurrentDirectory(), "Resources"); set { s_Resources = value; lock (Sync) s_Assets.Clear(); } }
        /// <summary>host name -> "host:port", applied to http URLs of WWW.</summary>
        public static Dictionary<string, string> HostMap { get; } = new Dictionary<string, string>();
        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;
        public static Vector3 MousePosition { get; set; }
        /// <summary>Text the device's clipboard holds (set by the copy call of AndroidJavaObject).</summary>
        public static string Clipboard { get; set; }
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }
        public static int FrameCount => s_Frame;

        /// <summary>The live root GameObjects of the scene, in creation order.</summary>
        public static GameObject[] Roots => AllObjects().Where(g => g.m_Transform.m_Parent == null).ToArray();

        /// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key) { lock (Sync) s_PendingKeys.Add(key); }

        internal static readonly object Sync = new object();
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> s_DestroyQueue = new List<(Object, float)>();
        static readonly Queue<Action> s_Deferred = new Queue<Action>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<AsyncOperation> s_SceneLoads = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static int s_Frame, s_MainThread;
        static float s_FixedTime;
        internal static bool s_InFixed;
        internal static event Action OnFrame;

        static bool OnMainThread => s_MainThread == 0 || s_MainThread == Environment.CurrentManagedThreadId;

        // Messages run on the frame thread; calls from worker threads wait for the next frame.
        static void Dispatch(Action a)
        {
            // Unity throws when most engine calls come from a worker thread; here such messages
            // are queued instead and run at the start of the next Frame, before scene loads and
            // Start calls.
            if (OnMainThread) a();
            else lock (s_Deferred) s_Deferred.Enqueue(a);
        }

        /// <summary>Destroys every object and clears the engine's state (for tests).</summary>
        public static void Reset()
        {
            lock (Sync)
            {
                foreach (GameObject go in s_Objects)
                {
                    go.m_Destroyed = true;
                    foreach (Component c in go.m_Components) c.m_Destroyed = true;
                }
                s_Objects.Clear();
                s_DestroyQueue.Clear();
                s_Coroutines.Clear();
                s_SceneLoads.Clear();
                s_Assets.Clear();
                s_PendingKeys.Clear();
                s_KeysDown = new HashSet<KeyCode>();
            }
            lock (s_Deferred) s_Deferred.Clear();
            s_Frame = 0;
            s_FixedTime = 0;
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            MousePosition = Vector3.zero;
            Clipboard = null;
            QuitRequested = false;
            s_MainThread = Environment.CurrentManagedThreadId;
        }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Frame(float deltaTime)
        {
            s_MainThread = Environment.CurrentManagedThreadId;
            s_Frame++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            lock (Sync) { s_KeysDown = new HashSet<KeyCode>(s_PendingKeys); s_PendingKeys.Clear(); }
            while (true)
            {
                Action a;
                lock (s_Deferred) { if (s_Deferred.Count == 0) break; a = s_Deferred.Dequeue(); }
                a();
            }
            LoadScenes();
            foreach (Behaviour b in Behaviours())
                if (!b.m_Started) { b.m_Started = true; Invoke(b, "Start", null); }
            // Fixed steps catch up with the frame's time, at most a third of a second (Unity's maximumDeltaTime).
            for (s_FixedTime = Math.Min(s_FixedTime + Time.deltaTime, 1 / 3f); s_FixedTime >= Time.fixedDeltaTime; s_FixedTime -= Time.fixedDeltaTime)
            {
                s_InFixed = true;
                try { foreach (Behaviour b in Behaviours()) if (b.m_Started) Invoke(b, "FixedUpdate", null); }
                finally { s_InFixed = false; }
            }
            foreach (Behaviour b in Behaviours()) if (b.m_Started) Invoke(b, "Update", null);
            RunCoroutines(false);
            try { OnFrame?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            foreach (Behaviour b in Behaviours()) if (b.m_Started) Invoke(b, "LateUpdate", null);
            RunCoroutines(true);
            List<Object> due;
            lock (Sync)
            {
                due = s_DestroyQueue.Where(d => d.at <= Time.time).Select(d => d.obj).ToList();
                s_DestroyQueue.RemoveAll(d => d.at <= Time.time);
            }
            foreach (Object o in due) DestroyNow(o);
        }

        // The enabled behaviours of active scene objects, taken at the moment of the call.
        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in AllObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.ComponentsSnapshot())
                        if (c is Behaviour b && b.enabled && b.m_Awoken && !b.m_Destroyed) list.Add(b);
            return list;
        }

        internal static List<GameObject> AllObjects() { lock (Sync) return new List<GameObject>(s_Objects); }

        // ---- lifecycle ----
        internal static void AddToScene(GameObject go)
        {
            List<Transform> tree = go.m_Transform.Descendants();
            lock (Sync)
                foreach (Transform t in tree)
                    if (!t.m_GameObject.m_InScene) { t.m_GameObject.m_InScene = true; s_Objects.Add(t.m_GameObject); }
            Dispatch(() =>
            {
                foreach (Transform t in tree)
                    if (t.m_GameObject.activeInHierarchy)
                        foreach (Component c in t.m_GameObject.ComponentsSnapshot()) Wake(c);
            });
        }

        internal static void ComponentAdded(Component c) => Dispatch(() => { if (c.m_GameObject.activeInHierarchy) Wake(c); });

        static void Wake(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken) { c.m_Awoken = true; Invoke(c, "Awake", null); }
            if (c is Behaviour b && b.enabled && !c.m_EnabledCalled && c.m_GameObject.activeInHierarchy)
            {
                c.m_EnabledCalled = true;
                Invoke(c, "OnEnable", null);
            }
        }

        static void Sleep(Component c)
        {
            if (c.m_EnabledCalled) { c.m_EnabledCalled = false; Invoke(c, "OnDisable", null); }
        }

        internal static void ActiveChanged(GameObject go, bool active) => Dispatch(() =>
        {
            foreach (Component c in go.ComponentsSnapshot())
            {
                if (active) Wake(c);
                else
                {
                    Sleep(c);
                    if (c is MonoBehaviour m) StopCoroutines(m, x => true);
                }
            }
        });

        internal static void EnabledChanged(Behaviour b, bool enabled) => Dispatch(() =>
        {
            if (enabled) Wake(b);
            else Sleep(b);
        });

        internal static void QueueDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            lock (Sync) s_DestroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (!OnMainThread) { Dispatch(() => DestroyNow(obj)); return; }
            if (obj is GameObject go)
            {
                List<Transform> tree = go.m_Transform.Descendants();
                foreach (Transform t in tree)
                    foreach (Component c in t.m_GameObject.ComponentsSnapshot()) Sleep(c);
                foreach (Transform t in tree)
                    foreach (Component c in t.m_GameObject.ComponentsSnapshot())
                        if (c.m_Awoken && !(c is Transform)) Invoke(c, "OnDestroy", null);
                lock (Sync)
                {
                    go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                    foreach (Transform t in tree)
                    {
                        s_Objects.Remove(t.m_GameObject);
                        t.m_GameObject.m_Destroyed = true;
                        foreach (Component c in t.m_GameObject.m_Components) c.m_Destroyed = true;
                    }
                    s_Coroutines.RemoveAll(c => c.Owner.m_Destroyed);
                }
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component comp)
            {
                Sleep(comp);
                if (comp.m_Awoken) Invoke(comp, "OnDestroy", null);
                lock (Sync)
                {
                    comp.m_GameObject.m_Components.Remove(comp);
                    comp.m_Destroyed = true;
                    s_Coroutines.RemoveAll(c => c.Owner == (object)comp);
                }
            }
            else obj.m_Destroyed = true;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name, argc), out var m)) return m;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
                return s_Methods[(type, name, argc)] = m;
            }
        }

        // Calls a Unity message by name whatever its access; an exception is logged, as Unity does.
        internal static bool Invoke(Component c, string name, object[] args)
        {
            MethodInfo m = args != null ? FindMethod(c.GetType(), name, 1) : null;
            if (m == null) { m = FindMethod(c.GetType(), name, 0); args = null; }
            if (m == null) return false;
            if (c.m_Destroyed) return true;
            try
            {
                object r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            lock (Sync) s_Coroutines.Add(co);
            // Called off the frame thread, the routine does not run its first step at once as
            // Unity's StartCoroutine does; it first moves after the next Frame's Update calls.
            if (OnMainThread) Step(co, false);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            lock (Sync)
                foreach (Coroutine c in s_Coroutines)
                    if (c.Owner == (object)owner && which(c)) c.Done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            List<Coroutine> list;
            lock (Sync) list = new List<Coroutine>(s_Coroutines);
            foreach (Coroutine co in list) Step(co, endOfFrame);
            lock (Sync) s_Coroutines.RemoveAll(c => c.Done);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (!co.Begun) return true;
            if (co.Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || s_Frame <= co.YieldFrame) return false;
            switch (co.Wait)
            {
                case WaitForSeconds _: return Time.time >= co.WaitUntil;
                case Coroutine other: return other.Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Step(Coroutine co, bool endOfFrame)
        {
            if (co.Done || co.Owner.m_Destroyed || !Ready(co, endOfFrame)) return;
            co.Begun = true;
            while (true)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.Done = true; return; }
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { co.Done = true; return; }
                    continue;
                }
                object y = top.Current;
                // A custom yield instruction is first asked on a later frame, as in Unity.
                if (y is IEnumerator nested) { co.Stack.Push(nested); if (!(y is CustomYieldInstruction)) continue; }
                co.Wait = y;
                co.YieldFrame = s_Frame;
                if (y is WaitForSeconds w) co.WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        // ---- scenes ----
        internal static void AddSceneLoad(AsyncOperation op) { lock (Sync) s_SceneLoads.Add(op); }

        static void LoadScenes()
        {
            List<AsyncOperation> ops;
            lock (Sync) ops = new List<AsyncOperation>(s_SceneLoads);
            foreach (AsyncOperation op in ops)
            {
                // Progress jumps straight to 0.9 on the first frame and the scene activates on a
                // later frame, whereas Unity's progress rises as the scene actually loads.
                if (op.progress < 0.9f) { op.progress = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                // The new scene holds nothing of its own: the old scene's objects go, kept ones stay.
                foreach (GameObject root in Roots)
                    if (!root.m_Kept) DestroyNow(root);
                op.progress = 1;
                op.isDone = true;
                lock (Sync) s_SceneLoads.Remove(op);
            }
        }
    }

    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal float WaitUntil;
        internal int YieldFrame;
        internal bool Begun;
        internal volatile bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Priority is stored but never read here, so scene loads go in the order they were added;
        /// Unity uses it to order pending async operations.
        /// </summary>
        public int priority { get; set; }
    }
}
