using System;
using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// Whether the device can reach the internet, from the engine's reachability; polled on its own object
    /// (kept across scenes) and announced through NetworkStateChanged when it changes.
    /// </summary>
    public class NetworkState : MonoBehaviour
    {
        public enum Status
        {
            Offline,
            Online
        }

        public static event Action<Status> NetworkStateChanged;

        private static NetworkState s_instance = null;
        private static Status s_currentState = Status.Offline;
        private static bool s_stateKnown = false;

        [SerializeField]
        private float m_refreshInterval = 1f;

        private float m_nextRefreshTime = 0f;

        public static NetworkState Instance
        {
            get
            {
                if (s_instance == null)
                {
                    GameObject go = new GameObject(typeof(NetworkState).Name);
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<NetworkState>();
                }
                return s_instance;
            }
        }

        public static Status CurrentState
        {
            get
            {
                NetworkState instance = Instance;
                if (!s_stateKnown)
                {
                    instance.ForceRefreshNetworkState();
                }
                return s_currentState;
            }
        }

        /// <summary>Reads the reachability now instead of waiting for the next poll.</summary>
        public void ForceRefreshNetworkState()
        {
            m_nextRefreshTime = Time.unscaledTime + m_refreshInterval;

            Status state = UnityEngine.Application.internetReachability == NetworkReachability.NotReachable ? Status.Offline : Status.Online;
            bool changed = s_stateKnown && state != s_currentState;
            s_currentState = state;
            s_stateKnown = true;

            if (changed)
            {
                Log.Info("NetworkState: {0}", state);
                if (NetworkStateChanged != null)
                {
                    NetworkStateChanged(state);
                }
            }
        }

        private void Awake()
        {
            if (s_instance == null)
            {
                s_instance = this;
            }
        }

        private void Update()
        {
            if (Time.unscaledTime >= m_nextRefreshTime)
            {
                ForceRefreshNetworkState();
            }
        }
    }
}
