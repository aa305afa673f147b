// Stand-in for the Unity engine (not Unity's code): UnityEvent with runtime listeners and the
// persistent listeners a view sets (an object, a component type and a public method), which
// Instantiate remaps to the clone.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>A listener set in a view: calls that method of that component (or object).</summary>
        public class PersistentCall
        {
            public Object Target;
            public string Method;
            public object Argument;
        }

        internal List<PersistentCall> mPersistent = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string method, object argument = null)
        {
            mPersistent.Add(new PersistentCall { Target = target, Method = method, Argument = argument });
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var lCall in mPersistent.ToArray())
            {
                if (lCall.Target == null) continue;
                MethodInfo lMethod = null;
                object[] lArgs = null;
                foreach (var m in lCall.Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (m.Name != lCall.Method) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0) { lMethod = m; lArgs = null; }
                    else if (n == 1 && lCall.Argument != null) { lMethod = m; lArgs = new[] { Convert.ChangeType(lCall.Argument, m.GetParameters()[0].ParameterType) }; break; }
                    else if (n == args.Length) { lMethod = m; lArgs = args; break; }
                }
                if (lMethod == null) { Debug.LogError("Missing method " + lCall.Method + " on " + lCall.Target); continue; }
                try { lMethod.Invoke(lCall.Target, lArgs); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
        }

        internal UnityEventBase CloneRemapped(Dictionary<Object, Object> pMap)
        {
            var lClone = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var c in mPersistent)
                lClone.mPersistent.Add(new PersistentCall
                {
                    Target = c.Target != null && pMap.TryGetValue(c.Target, out var t) ? t : c.Target,
                    Method = c.Method,
                    Argument = c.Argument
                });
            return lClone;
        }

        /// <summary>
        /// A listener that throws is only logged here, and the listeners after it still run; in
        /// Unity the exception leaves Invoke and the remaining listeners are skipped.
        /// </summary>
        protected static void Run(Delegate pListener, params object[] pArgs)
        {
            try { pListener.DynamicInvoke(pArgs); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> mListeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { mListeners.Add(call); }
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var l in mListeners.ToArray()) Run(l);
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }
        public void RemoveAllListeners() { mListeners.Clear(); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (var l in mListeners.ToArray()) Run(l, arg0);
        }
    }
}
