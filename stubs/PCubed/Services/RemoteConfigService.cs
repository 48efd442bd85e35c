// Stand-in for the PCubed client's RemoteConfigService: the remote config resources are the files under Resources/RemoteConfig (none shipped means none).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.PCubed.Services
{
    public class RemoteConfigService : OnlineService
    {
        private const string ResourcesFolder = "RemoteConfig";

        private readonly Dictionary<string, RemoteConfigResource> m_resources = new Dictionary<string, RemoteConfigResource>();
        private bool m_listed;

        public int AppVersionForConfigs { get; set; }

        public AsyncPCubedOperation<bool> RequestLatestConfig(bool forceRefresh, Action<bool> callback)
        {
            return Send("config/latest", r =>
            {
                if (forceRefresh || !m_listed)
                {
                    ListResources();
                }
                LoadPayloads();
                return true;
            }, null, op => callback?.Invoke(op.IsSuccessful));
        }

        public AsyncPCubedOperation<bool> DownloadConfigPayloads(Action<bool> callback)
        {
            var request = new Request("config/payloads");
            var operation = new AsyncPCubedOperation<bool>(request);
            PCubedRunner.Later(() =>
            {
                if (!m_listed)
                {
                    ListResources();
                }
                LoadPayloads();
                operation.Finish(true);
                callback?.Invoke(true);
            });
            return operation;
        }

        public RemoteConfigResource GetResource(string resourceName)
        {
            return resourceName != null && m_resources.TryGetValue(resourceName, out RemoteConfigResource resource) ? resource : null;
        }

        public void UnloadPayloads()
        {
            foreach (RemoteConfigResource resource in m_resources.Values)
            {
                resource.UnloadPayload();
            }
        }

        private void ListResources()
        {
            m_listed = true;
            m_resources.Clear();
            foreach (TextAsset file in Resources.LoadAll<TextAsset>(ResourcesFolder))
            {
                m_resources[file.name] = new RemoteConfigResource(file.name, file.text);
            }
        }

        private void LoadPayloads()
        {
            foreach (RemoteConfigResource resource in m_resources.Values)
            {
                if (resource.PayloadLoadedState != RemoteConfigResource.PayloadState.Downloaded)
                {
                    TextAsset file = Resources.Load<TextAsset>(ResourcesFolder + "/" + resource.Name);
                    if (file != null)
                    {
                        resource.SetPayload(file.bytes);
                    }
                }
            }
        }
    }
}
