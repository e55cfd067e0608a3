// Engine stand-in (Unity is not rebuilt): UnityEvent and UnityAction.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract partial class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    public partial class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { lock (m_Calls) m_Calls.Add(call); }
        /// <summary>
        /// Only the first matching entry is removed here, while Unity's RemoveListener removes
        /// every runtime entry with the same target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) { lock (m_Calls) m_Calls.Remove(call); }
        public override void RemoveAllListeners() { lock (m_Calls) m_Calls.Clear(); }
        public void Invoke()
        {
            UnityAction[] calls;
            lock (m_Calls) calls = m_Calls.ToArray();
            foreach (UnityAction call in calls) call();
        }
    }

    public abstract partial class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { lock (m_Calls) m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { lock (m_Calls) m_Calls.Remove(call); }
        public override void RemoveAllListeners() { lock (m_Calls) m_Calls.Clear(); }
        public void Invoke(T0 arg0)
        {
            UnityAction<T0>[] calls;
            lock (m_Calls) calls = m_Calls.ToArray();
            foreach (UnityAction<T0> call in calls) call(arg0);
        }
    }
}
