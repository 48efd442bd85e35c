// The engine stand-in's host side: runs frames on a fixed step, registers scene builders and places objects.
// Used by the Player and the tests only; the game's code never calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameStep = 1f / 30f;

        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<(Object target, float at)> s_destroys = new List<(Object, float)>();
        private static readonly List<Invocation> s_invokes = new List<Invocation>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action<Scene>> SceneBuilders = new Dictionary<string, Action<Scene>>();
        internal static readonly List<SceneData> LoadedScenes = new List<SceneData>();
        internal static SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad");
        internal static SceneData ActiveSceneData;
        internal static SceneData BuildingScene;

        internal static SceneData NewObjectScene => BuildingScene ?? ActiveSceneData;
        internal static bool BuildingPrefab;
        internal static bool Suspended;
        internal static readonly List<Action> PendingLoads = new List<Action>();
        private static readonly List<(Action exit, float at)> s_stateExits = new List<(Action, float)>();
        private static readonly List<(System.Threading.Tasks.Task task, DateTime started)> s_requests = new List<(System.Threading.Tasks.Task, DateTime)>();

        // How long a frame waits, in real time, for a web request in flight: a reply from this machine comes within
        // the frame, as game time here runs faster than the clock.
        private static readonly TimeSpan s_requestWait = TimeSpan.FromSeconds(5);

        private sealed class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public float At;
            public float Repeat;
        }

        static Engine()
        {
            Reset();
        }

        /// <summary>True once the game has called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Registers the builder that makes a scene's objects when the game loads that scene.</summary>
        public static void RegisterScene(string sceneName, Action<Scene> builder)
        {
            SceneBuilders[sceneName] = builder;
        }

        /// <summary>Empties every scene, resets the clock and reads the data folder setting again; for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (SceneData scene in LoadedScenes.ToArray())
            {
                foreach (GameObject root in scene.Roots.ToArray())
                {
                    root.DestroyNow();
                }
            }
            s_behaviours.Clear();
            s_destroys.Clear();
            s_invokes.Clear();
            Coroutines.Clear();
            LoadedScenes.Clear();
            PendingLoads.Clear();
            s_stateExits.Clear();
            DontDestroyScene = new SceneData("DontDestroyOnLoad");
            LoadedScenes.Add(DontDestroyScene);
            ActiveSceneData = new SceneData("Untitled");
            LoadedScenes.Add(ActiveSceneData);
            Time.Reset();
            Input.Reset();
            Application.ResetPaths();
            QuitRequested = false;
        }

        /// <summary>Loads a scene as the first one, as the player does with its boot scene.</summary>
        public static void Boot(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }

        /// <summary>Creates a prefab asset: an object outside every scene, which gets no messages until instantiated.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            return CreatePrefab(name, components, 0);
        }

        private static GameObject CreatePrefab(string name, Type[] components, int depth)
        {
            bool wasBuilding = BuildingPrefab;
            BuildingPrefab = true;
            try
            {
                GameObject go = new GameObject(name);
                foreach (Type type in components)
                {
                    go.AddComponentSilently(type);
                }
                Fill(go, depth);
                return go;
            }
            finally
            {
                BuildingPrefab = wasBuilding;
            }
        }

        /// <summary>Places an object in the scene being built, its null serialized fields filled as a scene file would, then wakes it.</summary>
        public static GameObject Place(string name, Transform parent, params Type[] components)
        {
            bool wasSuspended = Suspended;
            Suspended = true;
            GameObject go;
            try
            {
                go = new GameObject(name);
                if (parent != null)
                {
                    go.transform.SetParent(parent, false);
                }
                foreach (Type type in components)
                {
                    go.AddComponentSilently(type);
                }
                Fill(go);
            }
            finally
            {
                Suspended = wasSuspended;
            }
            if (!Suspended)
            {
                go.Wake();
            }
            return go;
        }

        /// <summary>Adds an object to a prefab or placed object without messages, filling its fields.</summary>
        public static GameObject AddChild(GameObject parent, string name, params Type[] components)
        {
            bool wasBuilding = BuildingPrefab;
            BuildingPrefab = true;
            try
            {
                GameObject go = new GameObject(name);
                go.transform.SetParent(parent.transform, false);
                foreach (Type type in components)
                {
                    go.AddComponentSilently(type);
                }
                Fill(go);
                return go;
            }
            finally
            {
                BuildingPrefab = wasBuilding;
            }
        }

        private static void Fill(GameObject go, int depth = 0)
        {
            foreach (Component c in go.Components.ToArray())
            {
                if (!(c is MonoBehaviour))
                {
                    continue;
                }
                foreach (FieldInfo field in Object.SerializedFields(c.GetType(), typeof(MonoBehaviour)))
                {
                    if (field.GetValue(c) is Object existing && existing != null)
                    {
                        continue;
                    }
                    if (field.GetValue(c) == null && MakeEmptyData(field.FieldType) is object data)
                    {
                        // Unity's serializer never leaves a serialized array, list or serializable class null.
                        field.SetValue(c, data);
                        continue;
                    }
                    Object value = SceneObject(c, field.FieldType, field.Name) ?? MakeFieldValue(go, field.FieldType, field.Name, depth);
                    if (value != null)
                    {
                        field.SetValue(c, value);
                    }
                }
            }
        }

        // A field of one of the game's own component types refers to the object of that type that holds it (on its
        // object or a parent), as in a scene file, not to a new copy.
        private static Component SceneObject(Component owner, Type type, string name)
        {
            if (!typeof(MonoBehaviour).IsAssignableFrom(type) || type.Assembly == typeof(MonoBehaviour).Assembly
                || name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Template", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return null;
            }
            for (Transform t = owner.transform; t != null; t = t.parent)
            {
                foreach (Component candidate in t.gameObject.Components)
                {
                    if (candidate != owner && type.IsInstanceOfType(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return null;
        }

        private static object MakeEmptyData(Type type)
        {
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (!typeof(Object).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract && type != typeof(string)
                && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        private static Object MakeFieldValue(GameObject owner, Type type, string name, int depth)
        {
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                return null;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (depth >= 6)
                {
                    return null;
                }
                if (name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Template", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // A prefab or template field refers to an asset, not to an object of the scene.
                    GameObject prefab = CreatePrefab(name, type == typeof(GameObject) ? Type.EmptyTypes : new[] { type }, depth + 1);
                    return type == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(type);
                }
                bool wasBuilding = BuildingPrefab;
                BuildingPrefab = true;
                GameObject child = new GameObject(name);
                BuildingPrefab = wasBuilding;
                child.transform.SetParent(owner.transform, false);
                Component component = type == typeof(GameObject) ? null : child.AddComponentSilently(type);
                Fill(child, depth + 1);
                return (Object)component ?? child;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return ScriptableObject.CreateInstance(type);
            }
            if (typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            return null;
        }

        /// <summary>Runs one frame: Start, Update, coroutines, Invoke, LateUpdate, end of frame, destroys, scene loads.</summary>
        public static void RunFrame()
        {
            Time.Advance(FrameStep);
            WaitForRequests();
            // A state entered during this frame exits on the next one (or once its length has played)
            (Action exit, float at)[] stateExits = s_stateExits.Where(e => e.at <= Time.time).ToArray();

            foreach (Action load in PendingLoads.ToArray())
            {
                PendingLoads.Remove(load);
                load();
            }

            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_started && mb.Runs)
                {
                    mb.m_started = true;
                    mb.Call("Start");
                }
            }
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_started && mb.Runs)
                {
                    mb.Call("Update");
                }
            }
            foreach ((Action exit, float at) state in stateExits)
            {
                s_stateExits.Remove(state);
                state.exit();
            }
            RunCoroutines(false);
            foreach (Invocation inv in s_invokes.Where(i => i.At <= Time.time).ToArray())
            {
                if (inv.Repeat > 0f)
                {
                    inv.At += inv.Repeat;
                }
                else
                {
                    s_invokes.Remove(inv);
                }
                if (inv.Target.Runs)
                {
                    inv.Target.Call(inv.Method);
                }
            }
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_started && mb.Runs)
                {
                    mb.Call("LateUpdate");
                }
            }
            RunCoroutines(true);
            foreach ((Object target, float at) in s_destroys.Where(d => d.at <= Time.time).ToArray())
            {
                s_destroys.Remove((target, at));
                if (Object.IsAlive(target))
                {
                    target.DestroyNow();
                }
            }
            s_behaviours.RemoveAll(mb => mb.m_destroyed);
            Coroutines.RemoveAll(c => c.IsDone);
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void RunSeconds(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames until the condition holds or the game time runs out; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end || QuitRequested)
                {
                    return false;
                }
                RunFrame();
            }
            return true;
        }

        /// <summary>Every live, active (or with includeInactive, every) component of the given type in the loaded scenes, in creation order.</summary>
        public static List<T> FindAll<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            foreach (SceneData scene in LoadedScenes)
            {
                foreach (GameObject root in scene.Roots.ToArray())
                {
                    result.AddRange(root.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return result;
        }

        /// <summary>Quits as the platform would on closing the app: focus lost and paused, OnApplicationQuit, then every object destroyed.</summary>
        public static void Shutdown()
        {
            SetInBackground(true);
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_destroyed)
                {
                    mb.Call("OnApplicationQuit");
                }
            }
            // The scenes go first, the objects kept across scenes (DontDestroyOnLoad) last.
            foreach (SceneData scene in LoadedScenes.Where(s => s != DontDestroyScene).Append(DontDestroyScene).ToArray())
            {
                foreach (GameObject root in scene.Roots.ToArray())
                {
                    root.DestroyNow();
                }
            }
            QuitRequested = true;
            Application.ResetPaths();
        }

        /// <summary>Presses a device key (the Android back button is Escape) for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>Sends the app to the background (focus lost, then paused) or brings it back (resumed, then focused), as the platform does.</summary>
        public static void SetInBackground(bool background)
        {
            foreach (string message in background ? new[] { "OnApplicationFocus", "OnApplicationPause" } : new[] { "OnApplicationPause", "OnApplicationFocus" })
            {
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (mb.Runs)
                    {
                        mb.Call(message, message == "OnApplicationPause" ? background : !background);
                    }
                }
            }
        }

        /// <summary>Puts a prefab at a path of the Resources folder, as a prefab file there would be.</summary>
        public static void AddResource(string path, Object asset)
        {
            Resources.AddHostAsset(path, asset);
        }

        /// <summary>Types a text into the input field last tapped (else the first active one) and presses done; false when there is none.</summary>
        public static bool TypeText(string text)
        {
            InputField field = Object.IsAlive(InputField.Focused) && InputField.Focused.isActiveAndEnabled
                ? InputField.Focused
                : FindAll<InputField>().FirstOrDefault(f => f.isActiveAndEnabled);
            if (field == null)
            {
                return false;
            }
            field.text = text;
            field.EndEdit();
            return true;
        }

        /// <summary>Gives an animator's state a behaviour, as the animator controller asset does; the state plays for its length in seconds.</summary>
        public static void AddStateBehaviour(Animator animator, string state, StateMachineBehaviour behaviour, float length = 0f)
        {
            int hash = Animator.StringToHash(state);
            animator.StateLengths[hash] = length;
            if (!animator.StateBehaviours.TryGetValue(hash, out List<StateMachineBehaviour> behaviours))
            {
                animator.StateBehaviours[hash] = behaviours = new List<StateMachineBehaviour>();
            }
            behaviours.Add(behaviour);
        }

        internal static void ExitStateNextFrame(Animator animator, AnimatorStateInfo state, List<StateMachineBehaviour> behaviours)
        {
            animator.StateLengths.TryGetValue(state.fullPathHash, out float length);
            s_stateExits.Add((() =>
            {
                if (Object.IsAlive(animator) && animator.isActiveAndEnabled)
                {
                    foreach (StateMachineBehaviour behaviour in behaviours.ToArray())
                    {
                        behaviour.OnStateExit(animator, state, 0);
                    }
                }
            }, Time.time + length));
        }

        internal static void TrackRequest(System.Threading.Tasks.Task task)
        {
            lock (s_requests)
            {
                s_requests.Add((task, DateTime.UtcNow));
            }
        }

        private static void WaitForRequests()
        {
            (System.Threading.Tasks.Task task, DateTime started)[] requests;
            lock (s_requests)
            {
                s_requests.RemoveAll(r => r.task.IsCompleted || DateTime.UtcNow - r.started > s_requestWait);
                requests = s_requests.ToArray();
            }
            foreach ((System.Threading.Tasks.Task task, DateTime started) in requests)
            {
                TimeSpan left = s_requestWait - (DateTime.UtcNow - started);
                if (left > TimeSpan.Zero)
                {
                    task.Wait(left);
                }
            }
        }

        internal static void Register(MonoBehaviour mb)
        {
            s_behaviours.Add(mb);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c.IsReady(endOfFrame))
                {
                    c.Step();
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_destroys.Add((obj, Time.time + delay));
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            s_invokes.Add(new Invocation { Target = target, Method = method, At = Time.time + delay, Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method = null)
        {
            s_invokes.RemoveAll(i => i.Target == target && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_invokes.Any(i => i.Target == target && i.Method == method);
        }
    }
}
