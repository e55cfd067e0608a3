// Engine stand-in (Unity is not rebuilt): GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed partial class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        internal bool m_InScene;
        internal bool m_Placeholder;
        internal bool m_Kept;
        internal string m_Tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (inScene) Engine.AddToScene(this);
        }

        internal static GameObject Placeholder(string name, bool inScene)
        {
            // Editor-made objects are mostly UI, so a placeholder carries a RectTransform; no layout is
            // written, so it covers no screen area.
            var go = new GameObject(name, false) { m_Placeholder = true };
            go.ReplaceTransform();
            ((RectTransform)go.m_Transform).sizeDelta = Vector2.zero;
            if (inScene) Engine.AddToScene(go);
            return go;
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public string tag { get => m_Tag; set => m_Tag = value; }
        public bool CompareTag(string tag) => m_Tag == tag;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get
            {
                if (!m_InScene || m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_Active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            if (!m_InScene) { m_Active = value; return; }
            var before = m_Transform.Descendants().Select(t => (t.m_GameObject, t.m_GameObject.activeInHierarchy)).ToList();
            m_Active = value;
            foreach (var (go, was) in before)
            {
                bool now = go.activeInHierarchy;
                if (now != was) Engine.ActiveChanged(go, now);
            }
        }

        internal List<Component> ComponentsSnapshot() { lock (Engine.Sync) return new List<Component>(m_Components); }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) ReplaceTransform();
                return m_Transform;
            }
            Component c;
            Component.s_Owner = this;
            try { c = (Component)Activator.CreateInstance(componentType, true); }
            finally { Component.s_Owner = null; }
            c.m_GameObject = this;
            lock (Engine.Sync) m_Components.Add(c);
            if (m_InScene) Engine.ComponentAdded(c);
            return c;
        }

        void ReplaceTransform()
        {
            lock (Engine.Sync)
            {
                Transform old = m_Transform;
                var rt = new RectTransform();
                rt.m_GameObject = this;
                rt.m_LocalPosition = old.m_LocalPosition;
                rt.m_LocalRotation = old.m_LocalRotation;
                rt.m_LocalScale = old.m_LocalScale;
                rt.m_Parent = old.m_Parent;
                if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
                rt.m_Children.AddRange(old.m_Children);
                foreach (Transform c in rt.m_Children) c.m_Parent = rt;
                m_Components[m_Components.IndexOf(old)] = rt;
                m_Transform = rt;
                old.m_Destroyed = true;
            }
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        /// <summary>
        /// Unity's GetComponent only looks and gives null when nothing matches. Here, on a
        /// placeholder object, a missing component type that is not abstract is added and returned.
        /// </summary>
        public Component GetComponent(Type type)
        {
            lock (Engine.Sync)
                foreach (Component c in m_Components)
                    if (type.IsInstanceOfType(c)) return c;
            // Blank placeholder: the component an editor-made object would carry is added on demand.
            if (m_Placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                return AddComponent(type);
            return null;
        }

        public T[] GetComponents<T>() { lock (Engine.Sync) return m_Components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (Transform t in m_Transform.Descendants())
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy && m_InScene) continue;
                T found = t.m_GameObject.GetComponents<T>().FirstOrDefault();
                if (found != null) return found;
            }
            // When no child matches, Unity gives null. Here a placeholder object falls back to
            // GetComponent, which adds the component to the object itself.
            return m_Placeholder ? GetComponent<T>() : default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (Transform t in m_Transform.Descendants())
                if (includeInactive || t.m_GameObject.activeInHierarchy || !m_InScene)
                    list.AddRange(t.m_GameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => SendMessage(methodName, value, value == null, options);

        void SendMessage(string methodName, object value, bool noArg, SendMessageOptions options)
        {
            bool any = false;
            foreach (Component c in ComponentsSnapshot())
                if (c is MonoBehaviour) any |= Engine.Invoke(c, methodName, noArg ? null : new[] { value });
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            lock (Engine.Sync) return FindOrMake(name);
        }

        /// <summary>
        /// Unity's Find gives null whenever no active object matches the path. Here, if no object
        /// at all bears the last path segment, the first segment is looked up. If no object has
        /// that name, a placeholder root is created and added to the scene, and the rest of the
        /// path is resolved under it. If a placeholder already has that name, the rest of the path
        /// is resolved under it the same way.
        /// </summary>
        static GameObject FindOrMake(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            bool rooted = name.StartsWith("/");
            bool nameExists = false;
            foreach (GameObject go in Engine.AllObjects())
            {
                if (go.m_Name != parts[parts.Length - 1]) continue;
                nameExists = true;
                if (!go.activeInHierarchy) continue;
                Transform t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_Parent;
                    ok = t != null && t.m_GameObject.m_Name == parts[i];
                }
                if (ok && (!rooted || t.m_Parent == null)) return go;
            }
            if (nameExists) return null;
            // A name no loaded object has: the scene object the code expects is a blank placeholder.
            GameObject first = Engine.AllObjects().FirstOrDefault(g => g.m_Name == parts[0]);
            if (first == null) first = Placeholder(parts[0], true);
            else if (!first.m_Placeholder || parts.Length == 1) return null;
            return parts.Length == 1 ? first : first.m_Transform.Find(string.Join("/", parts.Skip(1)))?.m_GameObject;
        }

    }

    public partial class Component : Object
    {
        [ThreadStatic] internal static GameObject s_Owner;
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_Started, m_EnabledCalled;

        public Component() { m_GameObject = s_Owner; }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);

        // Engine components that hold reference-type state give their clone its own copy.
        internal virtual void OnCloned() { }
    }

    public partial class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && m_GameObject.activeInHierarchy) Engine.EnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.Routine == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);
    }
}
