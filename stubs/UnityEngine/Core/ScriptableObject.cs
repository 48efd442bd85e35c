// Stand-in for Unity's UnityEngine.ScriptableObject: a data asset, created by CreateInstance or read by Resources.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.Created();
            return instance;
        }

        internal void Created()
        {
            MonoBehaviour.FindMethod(GetType(), "Awake")?.Invoke(this, null);
            MonoBehaviour.FindMethod(GetType(), "OnEnable")?.Invoke(this, null);
        }
    }
}
