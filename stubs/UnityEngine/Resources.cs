// Engine stand-in (Unity is not rebuilt): Resources.Load from prefab files under Engine.ResourcesPath, else blank placeholders.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type))
                return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            string key = type.Name + ":" + path;
            lock (Engine.Sync)
                if (Engine.s_Assets.TryGetValue(key, out Object cached) && cached) return cached;
            Object asset = Read(path, type);
            lock (Engine.Sync) Engine.s_Assets[key] = asset;
            return asset;
        }

        static Object Read(string path, Type type)
        {
            string file = Path.Combine(Engine.ResourcesPath, path);
            // Unity's Resources.Load returns null when nothing is found at the path. This stub
            // gives a placeholder object for a missing prefab file and a blank instance for other
            // types.
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                if (File.Exists(file + ".prefab.json"))
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".prefab.json")))
                        return Build(doc.RootElement);
                return GameObject.Placeholder(Path.GetFileName(path), false);
            }
            // Art and sound are not shipped: a blank placeholder of the asked type.
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = Path.GetFileName(path);
            return blank;
        }

        // {"name":..,"tag":..,"active":..,"position":[x,y,z],"components":[type names],"children":[..]}
        static GameObject Build(JsonElement e)
        {
            var go = new GameObject(e.GetProperty("name").GetString(), false);
            if (e.TryGetProperty("tag", out JsonElement tag)) go.m_Tag = tag.GetString();
            if (e.TryGetProperty("active", out JsonElement active)) go.m_Active = active.GetBoolean();
            if (e.TryGetProperty("position", out JsonElement p))
            {
                float[] v = p.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                go.m_Transform.m_LocalPosition = new Vector3(v[0], v.Length > 1 ? v[1] : 0, v.Length > 2 ? v[2] : 0);
            }
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    Type t = FindType(c.GetString());
                    if (t == null) Debug.LogError("Resources: no component type " + c.GetString());
                    else go.AddComponent(t);
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement c in children.EnumerateArray())
                    Build(c).m_Transform.SetParent(go.m_Transform, false);
            return go;
        }

        static Type FindType(string name)
        {
            Type Match(System.Reflection.Assembly a) =>
                a.GetTypes().FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
            return Match(typeof(Object).Assembly) ?? AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a != typeof(Object).Assembly && !a.IsDynamic).Select(a => { try { return Match(a); } catch (Exception) { return null; } })
                .FirstOrDefault(t => t != null);
        }
    }
}
