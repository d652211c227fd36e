// Stands in for UnityEngine.Events: UnityEvent with persistent calls (serialized, so Instantiate remaps
// their targets) and runtime listeners; UnityAction delegates.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Unity's enum also has Void, between EventDefined and Object, so from Object on these values
    /// are one lower than Unity's. Here a method without parameters is reached through EventDefined
    /// instead.
    /// </summary>
    public enum PersistentListenerMode { EventDefined, Object, Int, Float, String, Bool }

    // One call set up in the editor: a target object, a public method name and an optional fixed argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            switch (mode)
            {
                case PersistentListenerMode.Object: Call(objectArgument == null ? null : objectArgument); break;
                case PersistentListenerMode.Int: Call(intArgument); break;
                case PersistentListenerMode.Float: Call(floatArgument); break;
                case PersistentListenerMode.String: Call(stringArgument); break;
                case PersistentListenerMode.Bool: Call(boolArgument); break;
                // No fixed argument: the event's own arguments, or none for a method without parameters.
                default: if (!TryCall(eventArgs) && !TryCall(new object[0])) Missing(); break;
            }
        }

        void Call(object arg) { if (!TryCall(new[] { arg })) Missing(); }
        void Missing() { Debug.LogError("UnityEvent: no method " + methodName + " with matching arguments on " + target.GetType().Name); }

        bool TryCall(object[] args)
        {
            foreach (var m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != methodName) continue;
                var ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                    ok = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                if (!ok) continue;
                try { m.Invoke(target, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                return true;
            }
            return false;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // For scene builders: wire a call the editor would hold. arg null = no fixed argument (the event's
        // own arguments, or none); otherwise a fixed int/float/string/bool/Object argument.
        public void AddPersistentListener(Object target, string methodName, object arg = null)
        {
            var c = new PersistentCall { target = target, methodName = methodName };
            if (arg is Object o) { c.mode = PersistentListenerMode.Object; c.objectArgument = o; }
            else if (arg is int i) { c.mode = PersistentListenerMode.Int; c.intArgument = i; }
            else if (arg is float f) { c.mode = PersistentListenerMode.Float; c.floatArgument = f; }
            else if (arg is string s) { c.mode = PersistentListenerMode.String; c.stringArgument = s; }
            else if (arg is bool b) { c.mode = PersistentListenerMode.Bool; c.boolArgument = b; }
            (m_PersistentCalls ??= new List<PersistentCall>()).Add(c);
        }

        protected void InvokePersistent(object[] args)
        {
            if (m_PersistentCalls == null) return;
            foreach (var c in m_PersistentCalls.ToArray()) c.Invoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> m_Calls;
        public void AddListener(UnityAction call) { (m_Calls ??= new List<UnityAction>()).Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls?.Remove(call); }
        public void RemoveAllListeners() { m_Calls?.Clear(); }
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            if (m_Calls != null) foreach (var c in m_Calls.ToArray()) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> m_Calls;
        public void AddListener(UnityAction<T0> call) { (m_Calls ??= new List<UnityAction<T0>>()).Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls?.Remove(call); }
        public void RemoveAllListeners() { m_Calls?.Clear(); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            if (m_Calls != null) foreach (var c in m_Calls.ToArray()) c(arg0);
        }
    }
}
