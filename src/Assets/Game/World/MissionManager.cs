using System.Collections.Generic;
using Clicker.Core;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// The player's missions, made from the mission data, with their progress saved with the profile. The tracker
/// moves them on as the game's events happen.
/// </summary>
public class MissionManager : MonoBehaviour, IInitialised, IDataLoadable, IProfileDelegate
{
    private const string k_profileKey = "missions";

    private List<Mission> m_missions = new List<Mission>();
    private MissionTracker m_tracker = null;
    private bool m_isTracking = false;

    public MissionTracker Tracker { get { return m_tracker; } }

    /// <summary>The missions still running whose type is one of the flags.</summary>
    public List<Mission> GetMissions(uint typeFlags)
    {
        List<Mission> result = new List<Mission>();
        for (int i = 0; i < m_missions.Count; i++)
        {
            Mission mission = m_missions[i];
            if (((uint)mission.Definition.MissionType & typeFlags) != 0 && !mission.IsCompleted)
            {
                result.Add(mission);
            }
        }
        return result;
    }

    public void UpgradeMission(Mission mission, double amount)
    {
        if (mission != null)
        {
            mission.Upgrade(amount);
        }
    }

    private void OnGeneratorPurchased(CurrencyGenerator generator, int count)
    {
        m_tracker.OnRoomCountChanged(generator, count);
    }

    #region IInitialised

    public void Initialise()
    {
        m_tracker = GetComponent<MissionTracker>();
        if (m_tracker == null)
        {
            m_tracker = gameObject.AddComponent<MissionTracker>();
        }
    }

    public void Shutdown()
    {
        if (m_isTracking)
        {
            m_tracker.Shutdown();
            ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased -= OnGeneratorPurchased;
            m_isTracking = false;
        }
    }

    #endregion

    #region IDataLoadable

    public void LoadData(IDataLoader loader)
    {
        MissionDatabase database = loader.Load<MissionDatabase>(MissionDatabase.ResourcesDataFile);
        if (database == null)
        {
            return;
        }

        Dictionary<string, double> progress = new Dictionary<string, double>();
        for (int i = 0; i < m_missions.Count; i++)
        {
            progress[m_missions[i].Definition.ID] = m_missions[i].Progress;
        }

        m_missions.Clear();
        for (int i = 0; i < database.Count; i++)
        {
            MissionDefinition definition = database[i];
            if (definition == null || !definition.IsUsed)
            {
                continue;
            }

            // Location rarity missions name their location by index.
            Mission mission = definition.MissionType == MissionDefinition.Type.UpgradeLocation && int.TryParse(definition.MissionTypeParameter, out _)
                ? new UpgradeLocationRarityMission(definition)
                : new Mission(definition);
            double saved;
            if (progress.TryGetValue(definition.ID, out saved))
            {
                mission.Load(saved);
            }
            m_missions.Add(mission);
        }
    }

    #endregion

    #region IProfileDelegate

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        DictionaryValue data = KeyValueStorage.GrabDictionary(k_profileKey);
        data.BulkClear();
        for (int i = 0; i < m_missions.Count; i++)
        {
            data.BulkSet(m_missions[i].Definition.ID, m_missions[i].Progress);
        }
        data.FinishBulk();
    }

    public void LoadProfile()
    {
        DictionaryValue data;
        KeyValueStorage.TryGetKeyValue(k_profileKey, out data);
        for (int i = 0; i < m_missions.Count; i++)
        {
            m_missions[i].Load(data.SafeGet(m_missions[i].Definition.ID, 0.0));
        }
    }

    public void PostLoadProfile()
    {
        // Track once every manager (and the profile's wallets) is set up.
        if (!m_isTracking && m_tracker != null)
        {
            m_tracker.Initialise(this);
            ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased += OnGeneratorPurchased;
            m_isTracking = true;
        }
    }

    #endregion
}
