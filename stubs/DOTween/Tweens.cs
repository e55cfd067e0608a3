// Small replacement of the DOTween plug-in (DG.Tweening): DOJump and DOLocalMoveY, run by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract partial class Tween
    {
        static readonly List<Tween> s_Running = new List<Tween>();
        static bool s_Hooked;

        internal Transform m_Target;
        internal float m_Duration, m_Elapsed;
        internal Action m_Begin;
        internal Action<float> m_Apply;
        bool m_Begun;

        internal void Play()
        {
            lock (s_Running)
            {
                if (!s_Hooked) { s_Hooked = true; Engine.OnFrame += UpdateAll; }
                s_Running.Add(this);
            }
        }

        static void UpdateAll()
        {
            Tween[] list;
            lock (s_Running) list = s_Running.ToArray();
            foreach (Tween t in list)
                if (!t.Step(Time.deltaTime)) lock (s_Running) s_Running.Remove(t);
        }

        // Advances by dt; false once finished or the target is gone.
        bool Step(float dt)
        {
            if (m_Target == null) return false;
            if (!m_Begun) { m_Begun = true; m_Begin(); }
            m_Elapsed += dt;
            float t = m_Duration <= 0 ? 1 : Mathf.Clamp01(m_Elapsed / m_Duration);
            m_Apply(t);
            return t < 1;
        }

        // DOTween's default ease, OutQuad.
        internal static float Ease(float t) => -t * (t - 2);
        internal static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;
    }

    public partial class Tweener : Tween { }

    public partial class Sequence : Tween { }

    public static partial class ShortcutExtensions
    {
        // Moves the world position to endValue in numJumps hops of height jumpPower.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var s = new Sequence { m_Target = target, m_Duration = duration };
            Vector3 start = Vector3.zero;
            s.m_Begin = () => start = target.position;
            s.m_Apply = t =>
            {
                float e = Tween.Ease(t);
                Vector3 p = start + (endValue - start) * e;
                // With numJumps of zero or less this stub moves in a straight line with no hop,
                // unlike DOTween, which raises such a count to one jump.
                float hop = numJumps <= 0 ? 0 : t * numJumps % 1f;
                if (t < 1) p.y += jumpPower * 4 * hop * (1 - hop);
                target.position = new Vector3(Tween.Snap(p.x, snapping), Tween.Snap(p.y, snapping), Tween.Snap(p.z, snapping));
            };
            s.Play();
            return s;
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var tw = new Tweener { m_Target = target, m_Duration = duration };
            float start = 0;
            tw.m_Begin = () => start = target.localPosition.y;
            tw.m_Apply = t =>
            {
                Vector3 p = target.localPosition;
                p.y = Tween.Snap(start + (endValue - start) * Tween.Ease(t), snapping);
                target.localPosition = p;
            };
            tw.Play();
            return tw;
        }
    }
}
