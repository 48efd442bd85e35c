// Stand-in for Unity's UnityEngine.AndroidJavaClass: there is no Java runtime on this platform, so a static call
// answers the type's default (no Android services here).
using System;

namespace UnityEngine
{
    public class AndroidJavaClass : IDisposable
    {
        private readonly string m_className;

        public AndroidJavaClass(string className)
        {
            m_className = className;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaClass: no Java runtime here for " + m_className + "." + methodName);
            return default(T);
        }

        public void Dispose()
        {
        }
    }
}
