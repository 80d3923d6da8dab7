// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents with AddListener,
// RemoveListener, RemoveAllListeners and Invoke. Persistent calls (wired in the inspector, added
// by the host through EngineHost.AddPersistentListener) run first, are kept by Instantiate and
// are left by RemoveAllListeners; listeners added at run time are not copied.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> persistentCalls = new List<Delegate>();
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            foreach (var call in persistentCalls.Cast<UnityAction>().Concat(calls).ToList()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0)
        {
            foreach (var call in persistentCalls.Cast<UnityAction<T0>>().Concat(calls).ToList()) call(arg0);
        }
    }
}
