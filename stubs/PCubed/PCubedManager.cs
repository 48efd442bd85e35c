// Stand-in for the PCubed client's PCubedManager: connects to the in-process backend a frame after Connect and hands out its services.
using System;
using MelriLor.PCubed.Configuration;
using MelriLor.PCubed.Services;
using UnityEngine;

namespace MelriLor.PCubed
{
    public class PCubedManager : MonoBehaviour
    {
        private readonly ConnectionConfig m_connectionConfig = new ConnectionConfig("in-process");
        private ServiceRegistry m_services;
        private bool m_connecting;

        public event Action<PCubedManager, bool> ReadyStateChanged;

        private ServiceRegistry Services => m_services ??= CoreObjectManager.ServiceManager;

        public bool IsReady => Services.IsConnected;

        public ConnectionConfig ConnectionConfig => m_connectionConfig;

        public UserService UserService => GetService<UserService>();

        public T GetService<T>() where T : OnlineService
        {
            return Services.GetService<T>();
        }

        public void Connect()
        {
            if (IsReady || m_connecting)
            {
                return;
            }
            m_connecting = true;
            ServiceRegistry services = Services;
            PCubedRunner.Later(() =>
            {
                m_connecting = false;
                if (this == null)
                {
                    return;
                }
                services.IsConnected = true;
                Debug.Log("PCubed: connected to the in-process backend");
                ReadyStateChanged?.Invoke(this, true);
            });
        }

        private void OnDestroy()
        {
            if (m_services != null)
            {
                m_services.IsConnected = false;
                CoreObjectManager.Release(m_services);
            }
        }
    }
}
