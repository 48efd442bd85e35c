using System;
using System.Collections.Generic;
using Clicker.Core;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// Schedules the audits - the raids on the player's own dungeon. Counts down to the next one, picks its
/// location and the next raid of that location's sequence, starts it through the RaidManager, and deals out
/// the chests the audits carry.
/// </summary>
public class AuditManager : MonoBehaviour, IInitialised, IDataLoadable, IUpdatable, IProfileDelegate
{
    private const string PROFILE_SECONDS = "AuditManager_SecondsRemaining";
    private const string PROFILE_INDICES = "AuditManager_AuditIndices";
    private const string PROFILE_CHESTS = "AuditManager_ChestIndices";

    /// <summary>
    /// The chest each audit carries: a location's audits go round the chest loop of their raid.
    /// </summary>
    public sealed class AuditChests
    {
        private readonly Dictionary<string, int> m_chestIndexByLocation = new Dictionary<string, int>();
        private Audit m_chestAudit = null;
        private Chest m_chest = null;

        public Chest PeekCurrentChest(Audit audit)
        {
            if (audit == null || audit.Definition == null)
            {
                return null;
            }

            if (!ReferenceEquals(m_chestAudit, audit) || m_chest == null)
            {
                m_chestAudit = audit;
                m_chest = MakeChest(audit);
            }
            return m_chest;
        }

        public Chest TakeCurrentChest(Audit audit)
        {
            Chest chest = PeekCurrentChest(audit);
            if (chest != null)
            {
                string location = audit.EnvironmentDefinitionID ?? string.Empty;
                m_chestIndexByLocation[location] = ChestIndex(location) + 1;
            }

            m_chestAudit = null;
            m_chest = null;
            return chest;
        }

        private Chest MakeChest(Audit audit)
        {
            List<string> loop = audit.Definition.ChestLoopIds;
            if (loop == null || loop.Count == 0)
            {
                return null;
            }

            int index = ChestIndex(audit.EnvironmentDefinitionID ?? string.Empty) % loop.Count;
            return ManagerCollection.Get<ChestManager>().MakeChest(loop[index]);
        }

        private int ChestIndex(string location)
        {
            int index;
            return m_chestIndexByLocation.TryGetValue(location, out index) ? index : 0;
        }

        public void Save(string key)
        {
            SaveIndices(key, m_chestIndexByLocation);
        }

        public void Load(string key)
        {
            LoadIndices(key, m_chestIndexByLocation);
        }
    }

    private RaidDatabase m_raidDatabase = null;
    private RaidValues m_raidValues = null;
    private RaidStatOffsetDatabase m_statOffsets = null;
    private bool m_raidsSorted = false;

    private readonly AuditChests m_chests = new AuditChests();

    // Next raid of each location's sequence, by location ID
    private readonly Dictionary<string, int> m_auditIndexByLocation = new Dictionary<string, int>();

    // Below zero when no audit is waiting (one is running)
    private double m_secondsRemaining = -1.0;
    private int m_forcedEnvironment = -1;

    public RaidValues RaidValues
    {
        get { return m_raidValues; }
    }

    public AuditChests Chests
    {
        get { return m_chests; }
    }

    public double SecondsRemainingBeforeNextAudit
    {
        get { return m_secondsRemaining; }
    }

    #region IInitialised

    public void Initialise()
    {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        raidManager.OnAuditEnded += HandleAuditEnded;
    }

    public void Shutdown()
    {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        if (raidManager != null)
        {
            raidManager.OnAuditEnded -= HandleAuditEnded;
        }
    }

    #endregion

    #region IDataLoadable

    public void LoadData(IDataLoader loader)
    {
        loader.Load(RaidDatabase.ResourcesDataFile, ref m_raidDatabase);
        loader.Load(RaidValues.ResourcesDataFile, ref m_raidValues);
        loader.Load(RaidStatOffsetDatabase.ResourcesDataFile, ref m_statOffsets);
        m_raidsSorted = false;
    }

    #endregion

    #region IUpdatable

    public void UpdateTime(double deltaTime)
    {
        if (m_secondsRemaining < 0.0 || !CanCountDown())
        {
            return;
        }

        m_secondsRemaining -= deltaTime;
        if (m_secondsRemaining <= 0.0)
        {
            StartAudit();
        }
    }

    // Time away from the game brings the next audit closer, but it only starts while playing
    public void AddTime(double deltaTime)
    {
        AddTimeButDontComplete((float)deltaTime);
    }

    #endregion

    public void AddTimeButDontComplete(float seconds)
    {
        if (m_secondsRemaining > 0.0)
        {
            m_secondsRemaining = Math.Max(m_secondsRemaining - seconds, Math.Min(m_secondsRemaining, 1.0));
        }
    }

    public void ForceSetNextAuditEnvironment(int environmentIndex)
    {
        m_forcedEnvironment = environmentIndex;
    }

    public void ForceSetAuditIndexForEnvironment(int environmentIndex, int auditIndex)
    {
        CurrencyGeneratorGroup group = ManagerCollection.Get<CurrencyGeneratorManager>().GetCurrencyGeneratorGroup(environmentIndex);
        if (group != null)
        {
            m_auditIndexByLocation[group.Definition.ID] = Mathf.Max(0, auditIndex);
        }
    }

    public void StartAudit()
    {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        bool started = false;

        int environmentIndex = ChooseEnvironment();
        if (environmentIndex >= 0 && !raidManager.IsInRaid())
        {
            CurrencyGeneratorGroup group = ManagerCollection.Get<CurrencyGeneratorManager>().GetCurrencyGeneratorGroup(environmentIndex);
            RaidDefinition definition = FindNextRaid(group);
            if (definition != null)
            {
                DKCLog.Log("AuditManager: starting audit {0} in location {1}", definition.ID, environmentIndex);
                started = raidManager.StartAuditAtEnvironment(definition, GetRaidLeveloffset(), group);
            }
        }

        m_forcedEnvironment = -1;
        m_secondsRemaining = started ? -1.0 : FailedDelay();
    }

    // Extra levels for the raiders, growing with the strength of the player's defense
    public int GetRaidLeveloffset()
    {
        if (m_statOffsets == null || m_statOffsets.Count == 0)
        {
            return 0;
        }

        DefenseSetup setup = ManagerCollection.Get<DefenseSetupManager>().GetDefenseSetup(DefenseSetupType.OwnAuditDefense);
        float powerLevel = setup.CalculatePowerLevel(Character.Side.Defense);
        return m_statOffsets.GetOffsetForPowerLevel(powerLevel).RaidAttackerLevelIncrease;
    }

    private bool CanCountDown()
    {
        if (m_raidDatabase == null || SingletonInstance<EnvironmentManager>.Instance == null || !EnvironmentManager.IsInOwnDungeon)
        {
            return false;
        }

        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        return !raidManager.IsInRaid()
            && !raidManager.InRewardSequence
            && ManagerCollection.Get<DefenseSetupManager>().SetupType == DefenseSetupType.OwnAuditDefense
            && raidManager.IsEnoughRoomsUnlockedForRaidsAnywhere();
    }

    private int ChooseEnvironment()
    {
        CurrencyGeneratorManager generatorManager = ManagerCollection.Get<CurrencyGeneratorManager>();

        if (m_forcedEnvironment >= 0)
        {
            CurrencyGeneratorGroup forced = generatorManager.GetCurrencyGeneratorGroup(m_forcedEnvironment);
            return forced != null && forced.IsPurchased ? m_forcedEnvironment : -1;
        }

        // The location being looked at, else the newest one owned
        int current = SingletonInstance<EnvironmentManager>.Instance != null ? EnvironmentManager.CurrentEnvironmentIndex : -1;
        if (IsRaidable(generatorManager.GetCurrencyGeneratorGroup(current)))
        {
            return current;
        }

        for (int i = generatorManager.MaxGeneratorGroups - 1; i >= 0; i--)
        {
            if (IsRaidable(generatorManager.GetCurrencyGeneratorGroup(i)))
            {
                return i;
            }
        }
        return -1;
    }

    private bool IsRaidable(CurrencyGeneratorGroup group)
    {
        return group != null && group.IsPurchased && group.CountUnlockedGenerators() > 0 && HasRaidsFor(group.Definition.ID);
    }

    private RaidDefinition FindNextRaid(CurrencyGeneratorGroup group)
    {
        if (group == null || m_raidDatabase == null || !HasRaidsFor(group.Definition.ID))
        {
            return null;
        }

        SortRaidsByLocation();
        return m_raidDatabase.FindRaidDefinition(group.Definition.ID, AuditIndex(group.Definition.ID));
    }

    // A location's raids are those whose ID contains the location's ID
    private bool HasRaidsFor(string locationId)
    {
        if (m_raidDatabase == null || string.IsNullOrEmpty(locationId))
        {
            return false;
        }

        for (int i = 0; i < m_raidDatabase.Count; i++)
        {
            if (m_raidDatabase[i] != null && m_raidDatabase[i].ID.Contains(locationId))
            {
                return true;
            }
        }
        return false;
    }

    private void SortRaidsByLocation()
    {
        if (m_raidsSorted)
        {
            return;
        }

        CurrencyGeneratorManager generatorManager = ManagerCollection.Get<CurrencyGeneratorManager>();
        List<string> locations = new List<string>();
        for (int i = 0; i < generatorManager.MaxGeneratorGroups; i++)
        {
            locations.Add(generatorManager.GetCurrencyGeneratorGroup(i).Definition.ID);
        }

        m_raidDatabase.TransposeData(locations);
        m_raidsSorted = true;
    }

    private int AuditIndex(string locationId)
    {
        int index;
        return m_auditIndexByLocation.TryGetValue(locationId, out index) ? index : 0;
    }

    private void HandleAuditEnded(Audit audit)
    {
        CurrencyGeneratorGroup group = audit.Environment != null
            ? ManagerCollection.Get<CurrencyGeneratorManager>().GetCurrencyGeneratorGroup(audit.Environment.Index)
            : null;

        double delay = m_raidValues != null ? m_raidValues.RaidBootDelay : 0.0;
        if (group != null)
        {
            string locationId = group.Definition.ID;
            m_auditIndexByLocation[locationId] = AuditIndex(locationId) + 1;

            RaidDefinition next = FindNextRaid(group);
            if (next != null)
            {
                delay = next.DelaySeconds;
            }
        }

        m_secondsRemaining = Math.Max(delay, 1.0);
    }

    private double FailedDelay()
    {
        return m_raidValues != null ? Math.Max(m_raidValues.RaidFailedDelay, 1.0f) : 5.0;
    }

    #region IProfileDelegate

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        KeyValueStorage.SetValue(PROFILE_SECONDS, m_secondsRemaining);
        SaveIndices(PROFILE_INDICES, m_auditIndexByLocation);
        m_chests.Save(PROFILE_CHESTS);
    }

    public void LoadProfile()
    {
        m_secondsRemaining = KeyValueStorage.GetValue(PROFILE_SECONDS, -1.0);
        LoadIndices(PROFILE_INDICES, m_auditIndexByLocation);
        m_chests.Load(PROFILE_CHESTS);
    }

    public void PostLoadProfile()
    {
        // No audit runs at boot: one is always waiting
        if (m_secondsRemaining < 0.0)
        {
            m_secondsRemaining = m_raidValues != null ? m_raidValues.RaidBootDelay : 1.0;
        }
    }

    private static void SaveIndices(string key, Dictionary<string, int> indices)
    {
        DictionaryValue data = KeyValueStorage.GrabDictionary(key);
        data.BulkClear();
        foreach (KeyValuePair<string, int> pair in indices)
        {
            data.BulkSet(pair.Key, pair.Value);
        }
        data.FinishBulk();
    }

    private static void LoadIndices(string key, Dictionary<string, int> indices)
    {
        indices.Clear();
        DictionaryValue data;
        if (KeyValueStorage.TryGetKeyValue<DictionaryValue>(key, out data))
        {
            foreach (KeyValuePair<string, Value> pair in data)
            {
                indices[pair.Key] = pair.Value;
            }
        }
    }

    #endregion
}
