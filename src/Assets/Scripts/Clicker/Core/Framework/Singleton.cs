using System.Collections;
using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// The one instance of a plain class, created on first use.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T s_instance = null;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new T();
                }
                return s_instance;
            }
        }

        public static bool Exists
        {
            get
            {
                return s_instance != null;
            }
        }

        /// <summary>Runs a coroutine for this plain class, on a behaviour kept across scenes.</summary>
        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return SingletonCoroutineRunner.Instance.StartCoroutine(routine);
        }
    }

    /// <summary>
    /// Runs the coroutines of the plain-class singletons.
    /// </summary>
    internal sealed class SingletonCoroutineRunner : SingletonBehaviour<SingletonCoroutineRunner>
    {
    }
}
