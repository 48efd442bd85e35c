/*
 * Wraps the RemoteConfigService from a PCubedManager. Initialise stamps the config version the
 * service asks for, and two coroutines fetch the latest or the cached config payloads.
 * GetRemoteAssetAndUnloadResource turns a downloaded payload into an AssetBundle. Both coroutines
 * wait for their request and then up to five seconds for RemoteConfigsUpdated, which clears the
 * waiting flag and raises OnRemoteConfigsUpdated. Initialise must run before any other member,
 * because they all reach the service through m_pcubedManager.
 */
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class RemoteConfigManager : MonoBehaviour
{
    /// <summary>
    /// Serialized, so the inspector value overrides the default of 12; this is what Initialise
    /// passes to the service as AppVersionForConfigs.
    /// </summary>
    [SerializeField] private int m_remoteConfigVersion = 12;
    public int ConfigVersion { get { return m_remoteConfigVersion; } }

    public Action OnRemoteConfigsUpdated;

    PCubedManager m_pcubedManager = null;
    /// <summary>
    /// Set by UpdateRemoteConfig before it waits and cleared by the service callback; the polls in
    /// both coroutines read it.
    /// </summary>
    bool m_waitingForRemoteConfigsToUpdate = false;

    public void Initialise(PCubedManager pcubedManager)
    {
        m_pcubedManager = pcubedManager;
        RemoteConfigService remoteConfig = m_pcubedManager.GetService<RemoteConfigService>();
        remoteConfig.AppVersionForConfigs = m_remoteConfigVersion;
    }

    public void Shutdown(){
        RemoteConfigService remoteConfig = m_pcubedManager.GetService<RemoteConfigService>();
        remoteConfig.UnloadPayloads();
    }

    public IEnumerator UpdateRemoteConfig(bool forceRefresh)
    {
        DKCLog.Log("RemoteConfigLoading | UpdateRemoteConfig RemoteConfigVersion: " + m_remoteConfigVersion);
        RemoteConfigService service = m_pcubedManager.GetService<RemoteConfigService>();
        AsyncPCubedOperation<bool> request = service.RequestLatestConfig(forceRefresh, RemoteConfigsUpdated);
        m_waitingForRemoteConfigsToUpdate = true;

        yield return StartCoroutine(request.Wait());

        float timeSinceStarted = Time.timeSinceLevelLoad;
        // Polls every frame until the callback has run or more than 5 level-time seconds have
        // passed, so the coroutine ends even if the callback never comes.
        yield return new WaitUntil(() => { return !m_waitingForRemoteConfigsToUpdate || (Time.timeSinceLevelLoad - timeSinceStarted > 5); });
        float timeElapsed = Time.timeSinceLevelLoad - timeSinceStarted;
        DKCLog.Log("RemoteConfigLoading | DownloadingRemoteConfigRequest: " + timeElapsed + "s / " + 5 + "s");        
    }

    public IEnumerator GetCachedPayloads()
    {
        DKCLog.Log("RemoteConfigLoading | GetCachedPayloads RemoteConfigVersion: " + m_remoteConfigVersion);
        RemoteConfigService service = m_pcubedManager.GetService<RemoteConfigService>();
        AsyncPCubedOperation<bool> request = service.DownloadConfigPayloads(RemoteConfigsUpdated);

        yield return StartCoroutine(request.Wait());

        float timeSinceStarted = Time.timeSinceLevelLoad;
        yield return new WaitUntil(() => { return !m_waitingForRemoteConfigsToUpdate || (Time.timeSinceLevelLoad - timeSinceStarted > 5); });
        float timeElapsed = Time.timeSinceLevelLoad - timeSinceStarted;
        DKCLog.Log("RemoteConfigLoading | DownloadingRemoteConfigRequest: " + timeElapsed + "s / " + 5 + "s");
    }

    private void RemoteConfigsUpdated(bool success)
    {
        // Receives the request's success value, but clears the flag and notifies listeners either
        // way.
        m_waitingForRemoteConfigsToUpdate = false;

        if (OnRemoteConfigsUpdated != null)
        {
            OnRemoteConfigsUpdated();
        }
    }

    public RemoteConfigResource GetRemoteResource(string resourceName)
    {
        RemoteConfigService service = m_pcubedManager.GetService<RemoteConfigService>();
        return service.GetResource(resourceName);
    }

    public AssetBundle GetRemoteAssetAndUnloadResource(string resourceName, bool showWarning = false)
    {
        RemoteConfigService service = m_pcubedManager.GetService<RemoteConfigService>();
        RemoteConfigResource asset = service.GetResource(resourceName);

        // A missing resource or payload returns null; the warning is logged only when requested.
        if(asset == null || asset.Payload == null){
            if(showWarning)
            {
                DKCLog.Warning("There is no remote asset with resource name: {0}", resourceName);
            }
            return null;
        }

        AssetBundle bundle = null;
        // Only a payload in the Downloaded state becomes a bundle; any other state falls through
        // to the error log and returns null.
        if (asset.PayloadLoadedState == RemoteConfigResource.PayloadState.Downloaded)
        {
            bundle = DownloadHandlerAssetBundle.GetContent(asset.Payload);
        }

        // The payload is released in every case past the null check, leaving the caller with only
        // the bundle.
        asset.UnloadPayload();

        if (bundle == null)
        {
            DKCLog.Error("Failed to load remote asset with resource name: {0}", resourceName);
        }

        return bundle;
    }
}
