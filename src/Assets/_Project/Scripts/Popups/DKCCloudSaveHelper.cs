using System;
using System.Collections;
using MelriLor.CloudSave;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// Keeps the player's profile in the cloud save. At boot (Initialise) it checks whether the cloud copy was changed
/// elsewhere since this device last synced it; if that copy differs from the device's, the player picks which one
/// to keep (CloudConflict popup). Otherwise the device's profile is saved to the cloud.
/// </summary>
public class DKCCloudSaveHelper : SingletonInstance<DKCCloudSaveHelper>
{
    /// <summary>The two copies of the profile the player chooses between, and what to call with the chosen one.</summary>
    public class CloudConflict
    {
        public CloudConflict(CloudProfile localProfile, CloudProfile serverProfile, Action<CloudProfile> onSelectedCallback)
        {
            LocalProfile = localProfile;
            ServerProfile = serverProfile;
            OnSelectedCallback = onSelectedCallback;
        }

        public CloudProfile LocalProfile { get; private set; }

        public CloudProfile ServerProfile { get; private set; }

        public Action<CloudProfile> OnSelectedCallback { get; private set; }
    }

    // The identifier of the copy this device last saved to or took from the cloud (kept outside the profile's storage).
    private const string c_lastSyncedKey = "DKCCloudSave.LastSynced";

    [SerializeField]
    private float m_minimumSecondsBetweenSaves = 60f;

    private CloudSavePlatform m_platform = null;
    private CloudConflict m_currentConflict = null;
    private float m_lastSaveTime = float.NegativeInfinity;

    public CloudConflict CurrentConflict
    {
        get { return m_currentConflict; }
    }

    public IEnumerator Initialise()
    {
        m_platform = CloudSaveManager.Initialise();

        CloudProfile cloudProfile = m_platform.Load();
        if (cloudProfile == null || cloudProfile.CloudIdentifier == null || IsLastSynced(cloudProfile.CloudIdentifier))
        {
            // Nothing in the cloud yet, or what this device put there: the device's profile is the one to keep.
            AttemptSaveNow(true);
            yield break;
        }

        CloudProfile localProfile = CreateLocalProfile();
        CloudProfile conflictingProfile;
        if (!m_platform.TryFindConflict(localProfile, out conflictingProfile))
        {
            RememberSynced(cloudProfile.CloudIdentifier);
            yield break;
        }

        DKCLog.Log("DKCCloudSaveHelper | The cloud save differs from the device's profile: asking the player");
        m_currentConflict = new CloudConflict(localProfile, conflictingProfile, OnConflictResolved);

        SceneTransitionManager sceneTransitionManager = ManagerCollection.Get<SceneTransitionManager>();
        yield return StartCoroutine(sceneTransitionManager.LoadPopupAysnc(PopupType.CloudConflict));

        if (m_currentConflict != null && sceneTransitionManager.CurrentPopupType != PopupType.CloudConflict)
        {
            DKCLog.Error("DKCCloudSaveHelper | The cloud conflict popup could not be shown: keeping the device's profile");
            OnConflictResolved(localProfile);
        }

        yield return new WaitUntil(() => m_currentConflict == null);
    }

    /// <summary>Saves the profile to the cloud; unless forced, not more often than every m_minimumSecondsBetweenSaves.</summary>
    public void AttemptSaveNow(bool force)
    {
        if (m_platform == null || m_currentConflict != null || m_platform.IsResolvingConflict)
        {
            return;
        }

        if (!force && Time.realtimeSinceStartup - m_lastSaveTime < m_minimumSecondsBetweenSaves)
        {
            return;
        }

        Profile profile = SingletonInstance<Profile>.Instance;
        if (profile == null || !profile.IsLoaded)
        {
            return;
        }

        CloudProfile localProfile = CreateLocalProfile();
        if (m_platform.Save(localProfile))
        {
            m_lastSaveTime = Time.realtimeSinceStartup;
            RememberSynced(localProfile.CloudIdentifier);
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            AttemptSaveNow(true);
        }
    }

    private void OnConflictResolved(CloudProfile chosenProfile)
    {
        CloudConflict conflict = m_currentConflict;
        if (conflict == null)
        {
            return;
        }

        CloudProfile keptProfile = conflict.LocalProfile;
        if (chosenProfile != null && ReferenceEquals(chosenProfile, conflict.ServerProfile))
        {
            try
            {
                KeyValueStorage.Instance.Import(Convert.FromBase64String(chosenProfile.Data ?? string.Empty));
                SingletonInstance<Profile>.Instance.Load();
                keptProfile = chosenProfile;
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
            {
                DKCLog.Exception(ex);
                DKCLog.Error("DKCCloudSaveHelper | The cloud save could not be read: keeping the device's profile");
            }
        }

        DKCLog.Log("DKCCloudSaveHelper | Keeping the {0} profile", ReferenceEquals(keptProfile, conflict.ServerProfile) ? "cloud" : "device");

        m_platform.ResolveConflict(keptProfile);
        RememberSynced(keptProfile.CloudIdentifier);
        m_lastSaveTime = Time.realtimeSinceStartup;
        m_currentConflict = null;
    }

    private CloudProfile CreateLocalProfile()
    {
        Profile profile = SingletonInstance<Profile>.Instance;
        LifetimeStats lifetimeStats = SingletonInstance<LifetimeStats>.Instance;

        double totalSeconds = lifetimeStats != null ? lifetimeStats.TotalSeconds : 0.0;
        double premiumCurrency = profile != null ? profile.GetWallet(Currency.PremiumCurrency).Value : 0.0;
        double softCurrency = profile != null ? profile.GetWallet(Currency.SoftCurrency).Value : 0.0;

        var identifier = new DKCCloudSaveIdentifier(totalSeconds, premiumCurrency, softCurrency);
        string data = Convert.ToBase64String(KeyValueStorage.Instance.Export());
        return new CloudProfile(identifier, data);
    }

    private static bool IsLastSynced(CloudSaveIdentifier identifier)
    {
        string lastSynced = PlayerPrefs.GetString(c_lastSyncedKey, string.Empty);
        return !string.IsNullOrEmpty(lastSynced) && lastSynced == JsonUtility.ToJson(identifier);
    }

    private static void RememberSynced(CloudSaveIdentifier identifier)
    {
        PlayerPrefs.SetString(c_lastSyncedKey, JsonUtility.ToJson(identifier));
        PlayerPrefs.Save();
    }
}
