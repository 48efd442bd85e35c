// Stand-in for Unity's UnityEngine.GameObject: components, activation and the hierarchy, headless.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> m_components = new List<Component>();
        private bool m_activeSelf = true;
        internal SceneData m_scene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new RectTransform();
            transform.Attach(this);
            m_components.Add(transform);
            m_scene = Engine.BuildingPrefab ? null : Engine.NewObjectScene;
            m_scene?.Roots.Add(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (transform.parent == null ? m_scene != null : transform.parent.gameObject.activeInHierarchy);

        public Scene scene => new Scene(transform.root.gameObject.m_scene);

        internal bool IsLive => transform.root.gameObject.m_scene != null;

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (wasActive && !activeInHierarchy)
            {
                Sleep();
            }
            else if (!wasActive && activeInHierarchy)
            {
                Wake();
            }
        }

        internal void Wake()
        {
            if (!activeInHierarchy || !IsLive || Engine.Suspended)
            {
                return;
            }
            foreach (Component c in m_components.ToArray())
            {
                (c as MonoBehaviour)?.Activate();
            }
            foreach (Transform child in transform.Children.ToArray())
            {
                child.gameObject.Wake();
            }
        }

        internal void Sleep()
        {
            foreach (Transform child in transform.Children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    child.gameObject.Sleep();
                }
            }
            foreach (Component c in m_components.ToArray())
            {
                (c as MonoBehaviour)?.Deactivate();
            }
        }

        internal void MoveToScene(SceneData scene)
        {
            if (transform.parent != null || m_scene == scene)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_scene?.Roots.Remove(this);
            m_scene = scene;
            m_scene?.Roots.Add(this);
            if (!wasActive && activeInHierarchy)
            {
                Wake();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentSilently(type);
            if (activeInHierarchy && IsLive && !Engine.Suspended)
            {
                (c as MonoBehaviour)?.Activate();
            }
            return c;
        }

        internal Component AddComponentSilently(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            m_components.Add(c);
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponentSilently(needed);
                    }
                }
            }
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            m_components.Remove(c);
        }

        internal IEnumerable<Component> Components => m_components;

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentsInChildren<Component>(false).FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> result)
        {
            GetComponentsInChildren(false, result);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            CollectInChildren(result, includeInactive);
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !m_activeSelf)
            {
                return;
            }
            result.AddRange(GetComponents<T>());
            foreach (Transform child in transform.Children)
            {
                child.gameObject.CollectInChildren(result, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy && t.gameObject.IsLive)
                {
                    continue;
                }
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            var result = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                result.AddRange(t.gameObject.GetComponents<T>());
            }
            return result.ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        // As in Unity, a message nobody receives is an error unless the sender says it needs no receiver.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.Call(methodName, value))
                {
                    received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            foreach (SceneData scene in Engine.LoadedScenes)
            {
                foreach (GameObject root in scene.Roots.ToArray())
                {
                    GameObject found = root.FindActive(name);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (SceneData scene in Engine.LoadedScenes)
            {
                foreach (GameObject root in scene.Roots.ToArray())
                {
                    GameObject found = root.FindActive(null, tag);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private GameObject FindActive(string name, string tag = null)
        {
            if (!m_activeSelf)
            {
                return null;
            }
            if ((name == null || this.name == name) && (tag == null || this.tag == tag))
            {
                return this;
            }
            foreach (Transform child in transform.Children)
            {
                GameObject found = child.gameObject.FindActive(name, tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            bool wasBuilding = Engine.BuildingPrefab;
            Engine.BuildingPrefab = true;
            var clone = new GameObject(name);
            Engine.BuildingPrefab = wasBuilding;
            clone.m_activeSelf = m_activeSelf;
            clone.tag = tag;
            clone.layer = layer;
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.CopyFrom(transform);
            foreach (Component c in m_components)
            {
                if (c is Transform || c.m_destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                clone.m_components.Add(copy);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).SetEnabledSilently(b.enabled);
                }
                if (c is Animator animator)
                {
                    // The copy plays the same controller: its states' behaviours
                    foreach (KeyValuePair<int, List<StateMachineBehaviour>> state in animator.StateBehaviours)
                    {
                        ((Animator)copy).StateBehaviours[state.Key] = state.Value;
                    }
                    foreach (KeyValuePair<int, float> length in animator.StateLengths)
                    {
                        ((Animator)copy).StateLengths[length.Key] = length.Value;
                    }
                }
                map[c] = copy;
            }
            foreach (Transform child in transform.Children)
            {
                GameObject childClone = child.gameObject.CloneTree(map);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.Destroyed(wasActive);
                }
                c.m_destroyed = true;
            }
            foreach (Transform child in transform.Children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            m_destroyed = true;
            transform.SetParent(null, false);
            m_scene?.Roots.Remove(this);
            m_scene = null;
        }
    }
}
