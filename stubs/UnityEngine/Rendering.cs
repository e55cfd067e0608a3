// Engine stand-in (Unity is not rebuilt): cameras, renderers, animation, audio and asset types; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Sprite : Object { }
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public partial class AudioClip : Object { }

    public partial class Material : Object
    {
        public Color color = Color.white;
    }

    public partial class Renderer : Component
    {
        Material m_Material;
        public bool enabled = true;
        public Material material { get => m_Material ?? (m_Material = new Material()); set => m_Material = value; }
        internal override void OnCloned() { if (m_Material != null) m_Material = (Material)Object.Instantiate(m_Material); }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public partial class SkinnedMeshRenderer : Renderer { }

    public partial class Canvas : Behaviour { }

    public partial class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                lock (Engine.Sync)
                {
                    foreach (GameObject go in Engine.AllObjects())
                        if (go.m_Tag == "MainCamera" && go.activeInHierarchy)
                        {
                            Camera c = go.GetComponent<Camera>();
                            if (c != null) return c;
                        }
                    // No camera in the (unwritten) scene: a placeholder camera stands in.
                    GameObject cam = GameObject.Placeholder("Main Camera", true);
                    cam.m_Tag = "MainCamera";
                    return cam.GetComponent<Camera>();
                }
            }
        }

        // Orthographic projection along the camera's z axis; the screen is Screen.width x Screen.height pixels.
        float UnitsPerPixel => orthographicSize * 2 / Screen.height;

        /// <summary>
        /// Camera rotation and any perspective setting are ignored here. Unity takes both into
        /// account.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                               c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width / 2f,
                               (position.y - c.y) / UnitsPerPixel + Screen.height / 2f, position.z - c.z);
        }
    }

    public partial struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    // Holds the parameters; the current state's normalized time runs at speed (one-second clips).
    public partial class Animator : Behaviour
    {
        Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        float m_StateTime;
        public float speed = 1;

        public void SetInteger(string name, int value)
        {
            if (m_Ints.TryGetValue(name, out int old) && old == value) return;
            m_Ints[name] = value;
            // In Unity a parameter change moves the state only through the controller's
            // transitions, but here any new value restarts the state time.
            m_StateTime = 0;
        }
        public int GetInteger(string name) => m_Ints.TryGetValue(name, out int v) ? v : 0;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = m_StateTime };
        // Unity restarts the state when the animator is enabled again.
        void OnEnable() => m_StateTime = 0;
        void Update() => m_StateTime += Time.deltaTime * speed;
        internal override void OnCloned() => m_Ints = new Dictionary<string, int>(m_Ints);
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        // No sound is made on this machine.
        public void PlayOneShot(AudioClip clip) { }
    }
}
