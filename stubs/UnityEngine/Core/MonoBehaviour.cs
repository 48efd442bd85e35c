// Stand-in for Unity's UnityEngine.MonoBehaviour: messages called by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private bool m_awoken;
        private bool m_onEnableCalled;
        internal bool m_started;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo method))
            {
                return method;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        method = m;
                        break;
                    }
                }
                if (method != null)
                {
                    break;
                }
            }
            s_methods[(type, name)] = method;
            return method;
        }

        internal bool Call(string name, object arg = null)
        {
            MethodInfo method = FindMethod(GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                object[] args = method.GetParameters().Length == 1 ? new[] { arg } : null;
                object result = method.Invoke(this, args);
                if (result is IEnumerator routine)
                {
                    StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
            return true;
        }

        internal void Activate()
        {
            if (m_destroyed || !gameObject.activeInHierarchy || !gameObject.IsLive)
            {
                return;
            }
            if (!m_awoken)
            {
                m_awoken = true;
                Engine.Register(this);
                Call("Awake");
                if (m_destroyed || !gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (enabled && !m_onEnableCalled)
            {
                m_onEnableCalled = true;
                Call("OnEnable");
            }
        }

        internal void Deactivate()
        {
            StopAllCoroutines();
            if (m_onEnableCalled)
            {
                m_onEnableCalled = false;
                Call("OnDisable");
            }
        }

        internal void EnabledChanged()
        {
            if (gameObject == null || !gameObject.activeInHierarchy || !gameObject.IsLive)
            {
                return;
            }
            if (enabled)
            {
                Activate();
            }
            else if (m_onEnableCalled)
            {
                m_onEnableCalled = false;
                Call("OnDisable");
            }
        }

        internal void Destroyed(bool wasActive)
        {
            if (m_destroyed)
            {
                return;
            }
            if (m_onEnableCalled)
            {
                m_onEnableCalled = false;
                Call("OnDisable");
            }
            StopAllCoroutines();
            Engine.CancelInvokes(this);
            if (m_awoken)
            {
                Call("OnDestroy");
            }
            m_destroyed = true;
        }

        internal bool Runs => !m_destroyed && m_awoken && enabled && gameObject.activeInHierarchy;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (m_destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            m_coroutines.Add(coroutine);
            Engine.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_coroutines.ToArray())
            {
                if (c.Runs(routine))
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_coroutines.ToArray())
            {
                c.Stop();
            }
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvokes(this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvokes(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }
    }
}
