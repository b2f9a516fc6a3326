// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvents that keep and call their listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        // A listener wired in the scene or prefab: survives Instantiate, with its target remapped to the copy.
        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string methodName;
            public object[] arguments;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> _calls;

        private List<Delegate> Calls => _calls ??= new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        protected void RemoveCall(Delegate call) => Calls.RemoveAll(c => c.Equals(call));
        public void RemoveAllListeners() => Calls.Clear();

        // Stand-in only (not Unity API): wires a listener as the scene file would; with no arguments given, the event's own are passed.
        public void AddPersistentListener(Object target, string methodName, params object[] arguments)
        {
            (m_PersistentCalls ??= new List<PersistentCall>()).Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });
        }

        protected IEnumerable<T> Snapshot<T>(params object[] args) where T : Delegate
        {
            var calls = Calls.ToArray();
            foreach (PersistentCall p in (m_PersistentCalls ?? new List<PersistentCall>()).ToArray())
                if (p.target != null) CallPersistent(p, args);
            return calls.Cast<T>();
        }

        private static void CallPersistent(PersistentCall p, object[] eventArgs)
        {
            // Any number of fixed arguments is accepted here, while a Unity persistent call
            // carries at most one fixed argument.
            object[] args = p.arguments != null && p.arguments.Length > 0 ? p.arguments : eventArgs;
            MethodInfo method = FindMethod(p.target.GetType(), p.methodName, args.Length) ?? FindMethod(p.target.GetType(), p.methodName, 0);
            if (method == null) throw new MissingMethodException(p.target.GetType().Name, p.methodName);
            try { method.Invoke(p.target, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        private static MethodInfo FindMethod(Type type, string name, int count)
        {
            for (; type != null; type = type.BaseType)
            {
                // Matches by name and parameter count only, while Unity also checks parameter
                // types, so an overload of the same arity can be picked here.
                MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == count);
                if (m != null) return m;
                PropertyInfo prop = count == 1 ? type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) : null;
                if (prop?.SetMethod != null) return prop.SetMethod;
            }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (UnityAction call in Snapshot<UnityAction>()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Snapshot<UnityAction<T0>>(arg0)) call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in Snapshot<UnityAction<T0, T1>>(arg0, arg1)) call(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> call in Snapshot<UnityAction<T0, T1, T2>>(arg0, arg1, arg2)) call(arg0, arg1, arg2); }
    }
}
