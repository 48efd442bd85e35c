// Stand-in for Unity's UnityEngine.SceneManagement: scenes are not files here; the host registers a builder per
// scene name and loading a scene runs it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        public readonly string Name;
        public readonly List<GameObject> Roots = new List<GameObject>();
        public bool Loaded = true;
        private static int s_nextHandle = 1;
        public readonly int Handle = s_nextHandle++;

        public SceneData(string name)
        {
            Name = name;
        }
    }

    public struct Scene
    {
        internal readonly SceneData m_data;

        internal Scene(SceneData data)
        {
            m_data = data;
        }

        public string name => m_data?.Name;

        public bool isLoaded => m_data != null && m_data.Loaded;

        public int handle => m_data?.Handle ?? 0;

        public bool IsValid()
        {
            return m_data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return m_data == null ? new GameObject[0] : m_data.Roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_data == b.m_data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_data != b.m_data;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.m_data == m_data;
        }

        public override int GetHashCode()
        {
            return m_data?.Handle ?? 0;
        }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.ActiveSceneData);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Scene previous = GetActiveScene();
            Engine.ActiveSceneData = scene.m_data;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Engine.LoadedScenes.LastOrDefault(s => s.Name == name && s != Engine.DontDestroyScene));
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Engine.SceneBuilders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            Engine.PendingLoads.Add(() =>
            {
                Load(sceneName, mode);
                op.Complete();
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return null;
            }
            var op = new AsyncOperation();
            Engine.PendingLoads.Add(() =>
            {
                Unload(scene.m_data);
                op.Complete();
            });
            return op;
        }

        private static void Unload(SceneData data)
        {
            if (!data.Loaded)
            {
                return;
            }
            foreach (GameObject root in data.Roots.ToArray())
            {
                root.DestroyNow();
            }
            data.Loaded = false;
            Engine.LoadedScenes.Remove(data);
            if (Engine.ActiveSceneData == data)
            {
                Engine.ActiveSceneData = Engine.LoadedScenes.LastOrDefault(s => s != Engine.DontDestroyScene);
            }
            sceneUnloaded?.Invoke(new Scene(data));
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (!Engine.SceneBuilders.TryGetValue(sceneName, out Action<Scene> builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            var data = new SceneData(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in Engine.LoadedScenes.ToArray())
                {
                    if (old != Engine.DontDestroyScene)
                    {
                        Unload(old);
                    }
                }
            }
            Engine.LoadedScenes.Add(data);
            if (mode == LoadSceneMode.Single)
            {
                Engine.ActiveSceneData = data;
                Time.LevelLoaded();
            }
            SceneData previousBuilding = Engine.BuildingScene;
            bool wasSuspended = Engine.Suspended;
            Engine.BuildingScene = data;
            Engine.Suspended = true;
            try
            {
                builder(new Scene(data));
            }
            finally
            {
                Engine.BuildingScene = previousBuilding;
                Engine.Suspended = wasSuspended;
            }
            foreach (GameObject root in data.Roots.ToArray())
            {
                root.Wake();
            }
            sceneLoaded?.Invoke(new Scene(data), mode);
        }
    }
}
