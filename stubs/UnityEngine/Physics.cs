// Engine stand-in (Unity is not rebuilt): colliders, rigid bodies, collisions and a simple 2D raycast.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled = true;
    }

    public partial class Collider2D : Behaviour
    {
        internal virtual Vector2 Size => Vector2.zero;
        /// <summary>
        /// Unlike Unity, these bounds ignore the collider's offset and the object's rotation: they
        /// are an axis-aligned box centred on transform.position, sized by Size times lossyScale.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 size = Size;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Size => size;
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Size => new Vector2(radius * 2, radius * 2);
    }

    public partial class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1);
        internal override Vector2 Size => size;
    }

    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezeAll = 7,
    }


    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public RigidbodyConstraints2D constraints;
        // A force applied for one step changes the velocity of the (unit mass) body by F * dt.
        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime;
    }

    public partial struct ContactPoint
    {
        public ContactPoint(Vector3 point) { this.point = point; }
        public Vector3 point { get; }
    }

    public partial struct ContactPoint2D
    {
        public ContactPoint2D(Vector2 point) { this.point = point; }
        public Vector2 point { get; }
    }

    /// <summary>Made by the host to raise OnCollision* messages.</summary>
    public partial class Collision
    {
        public Collision(GameObject gameObject, params ContactPoint[] contacts) { this.gameObject = gameObject; this.contacts = contacts; }
        public GameObject gameObject { get; }
        public ContactPoint[] contacts { get; }
        public Collider collider => gameObject.GetComponent<Collider>();
        public Transform transform => gameObject.transform;
    }

    /// <summary>Made by the host to raise OnCollision*2D messages.</summary>
    public partial class Collision2D
    {
        public Collision2D(GameObject gameObject, params ContactPoint2D[] contacts) { this.gameObject = gameObject; this.contacts = contacts; }
        public GameObject gameObject { get; }
        public ContactPoint2D[] contacts { get; }
        public Collider2D collider => gameObject.GetComponent<Collider2D>();
        public Transform transform => gameObject.transform;
    }

    public partial struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static partial class Physics2D
    {
        /// <summary>
        /// Unity's default mask leaves out the Ignore Raycast layer, but this stub passes -1, so
        /// objects on every layer can be hit.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, -1);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, -1);

        // The nearest enabled Collider2D whose bounds the ray enters, on a layer in layerMask.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            Vector2 d = direction.normalized;
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                {
                    if (!c.enabled) continue;
                    Bounds b = c.bounds;
                    float enter = 0, exit = distance;
                    // Circles and capsules are tested only as their bounding boxes, so a ray can
                    // hit their empty corners. Unity tests the real shape.
                    if (!Slab(origin.x, d.x, b.min.x, b.max.x, ref enter, ref exit)) continue;
                    if (!Slab(origin.y, d.y, b.min.y, b.max.y, ref enter, ref exit)) continue;
                    if (enter < best.distance) best = new RaycastHit2D { collider = c, distance = enter, point = origin + d * enter };
                }
            }
            return best.collider != null ? best : default(RaycastHit2D);
        }

        static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (Mathf.Abs(d) < 1e-8f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            enter = Mathf.Max(enter, t1);
            exit = Mathf.Min(exit, t2);
            return enter <= exit;
        }
    }

    // A Rigidbody2D moves by its velocity each frame (no gravity and no collision solving: contacts are raised by
    // the host or a test).
    public partial class Rigidbody2D
    {
        readonly bool m_Stepped = Physics2D.StepBodies();
    }

    public static partial class Physics2D
    {
        static bool s_Stepping;

        internal static bool StepBodies()
        {
            lock (Engine.Sync)
            {
                if (!s_Stepping) { s_Stepping = true; Engine.OnFrame += Step; }
            }
            return true;
        }

        static void Step()
        {
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Rigidbody2D rb in go.GetComponents<Rigidbody2D>())
                {
                    Vector2 v = rb.velocity;
                    if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
                    if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
                    go.transform.position += (Vector3)(v * Time.deltaTime);
                }
            }
        }
    }
}
