// Stand-in for Unity (UnityEngine.Events): UnityAction and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        // Listeners added at run time are not serialized, so a copy made by Instantiate starts without
        // them, as in Unity: they are kept outside the event object.
        static readonly ConditionalWeakTable<UnityEvent, List<UnityAction>> s_Listeners =
            new ConditionalWeakTable<UnityEvent, List<UnityAction>>();

        public void AddListener(UnityAction call)
        {
            if (call != null)
                s_Listeners.GetOrCreateValue(this).Add(call);
        }

        // Host-side: calls the listeners in the order they were added (a host "clicks" a button this way).
        public void Invoke()
        {
            if (!s_Listeners.TryGetValue(this, out List<UnityAction> calls))
                return;
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }
}
