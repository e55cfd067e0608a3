// Engine stand-in (Unity is not rebuilt): what the 2D hook level needs. A Rigidbody2D moves by its velocity
// each frame (no gravity and no collision solving: contacts are raised by the host or a test).
namespace UnityEngine
{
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
