using System;
using System.Collections.Generic;
using Clicker.Core;
using UnityEngine;

/// <summary>
/// Loads the trap data, holds the player's traps and their collection state, recharges their charges over time
/// and runs the traps of the current defense setup.
/// </summary>
public class TrapManager : MonoBehaviour, IInitialised, IDataLoadable, IProfileDelegate, IUpdatable, ICollectableManager
{
    private TrapDatabase m_trapDatabase;
    private TrapLevelDatabase m_levelDatabase;
    private TrapUnlockDatabase m_unlockDatabase;
    private TrapChargeDatabase m_chargeDatabase;
    private TrapRetriggerDatabase m_retriggerDatabase;
    private TrapVisualDatabase m_visualDatabase;

    private List<Trap> m_traps = new List<Trap>();
    private Dictionary<string, Trap> m_trapsById = new Dictionary<string, Trap>();
    private List<Trap> m_updating = new List<Trap>();

    public event Action OnNewStatusChanged;

    // A trap was levelled up, with its new level
    public event Action<Trap, int> OnTrapPurchased;

    public string Id
    {
        get { return GetType().Name; }
    }

    public List<Trap> Traps
    {
        get { return m_traps; }
    }

    // A newly bought location makes its traps obtainable
    public void Initialise()
    {
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (generators != null)
        {
            generators.OnGeneratorGroupPurchased += UnlockStartingTraps;
        }
    }

    public void Shutdown()
    {
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (generators != null)
        {
            generators.OnGeneratorGroupPurchased -= UnlockStartingTraps;
        }
    }

    #region Data

    public void LoadData(IDataLoader loader)
    {
        loader.Load<TrapDatabase>(TrapDatabase.ResourcesDataFile, ref m_trapDatabase);
        loader.Load<TrapLevelDatabase>(TrapLevelDatabase.ResourcesDataFile, ref m_levelDatabase);
        loader.Load<TrapUnlockDatabase>(TrapUnlockDatabase.ResourcesDataFile, ref m_unlockDatabase);
        loader.Load<TrapChargeDatabase>(TrapChargeDatabase.ResourcesDataFile, ref m_chargeDatabase);
        loader.Load<TrapRetriggerDatabase>(TrapRetriggerDatabase.ResourcesDataFile, ref m_retriggerDatabase);
        loader.Load<TrapVisualDatabase>(TrapVisualDatabase.ResourcesDataFile, ref m_visualDatabase);

        for (int i = 0; i < m_traps.Count; i++)
        {
            m_traps[i].StopAllEffects();
        }
        m_traps.Clear();
        m_trapsById.Clear();

        if (m_trapDatabase == null)
        {
            return;
        }
        for (int i = 0; i < m_trapDatabase.Count; i++)
        {
            TrapDefinition definition = m_trapDatabase[i];
            if (definition.CanBeOwned && !m_trapsById.ContainsKey(definition.ID))
            {
                Trap trap = CreateTrap(definition, true);
                m_traps.Add(trap);
                m_trapsById.Add(definition.ID, trap);
            }
        }
    }

    public TrapLevelDefinition GetLevelData(int level)
    {
        return m_levelDatabase != null ? m_levelDatabase.GetDataForLevel(level) : null;
    }

    public TrapChargeDefinition GetChargeData(string trapId)
    {
        return m_chargeDatabase != null ? m_chargeDatabase.GetDefinitionByStringId(trapId, false) : null;
    }

    // Seconds a trap waits after triggering before it can trigger again
    public double GetRetriggerTime(string trapId, int level)
    {
        TrapRetriggerDefinition retrigger = m_retriggerDatabase != null ? m_retriggerDatabase.GetDefinitionByStringId(trapId, false) : null;
        if (retrigger == null || retrigger.RetriggerTimes == null || retrigger.RetriggerTimes.Count == 0)
        {
            return 1.0;
        }
        return retrigger.RetriggerTimes[Mathf.Clamp(level - 1, 0, retrigger.RetriggerTimes.Count - 1)];
    }

    // Where the trap is placed in the defense setup in play
    public bool FindPlacement(Trap trap, out int environmentIndex, out int roomIndex)
    {
        environmentIndex = -1;
        roomIndex = -1;
        DefenseSetup setup = CharacterManager.GetCurrentSetup();
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (setup == null || generators == null || trap == null)
        {
            return false;
        }

        for (int location = 0; location < generators.MaxGeneratorGroups; location++)
        {
            for (int room = 0; room < generators.MaxGeneratorsPerGroup; room++)
            {
                if (setup.GetAssignedTrap(location, room) == trap)
                {
                    environmentIndex = location;
                    roomIndex = room;
                    return true;
                }
            }
        }
        return false;
    }

    public Trap CreateRemoteTrap(string id)
    {
        TrapDefinition definition = m_trapDatabase != null ? m_trapDatabase.GetDefinitionByStringId(id, false) : null;
        return definition != null ? CreateTrap(definition, false) : null;
    }

    private Trap CreateTrap(TrapDefinition definition, bool ownedByPlayer)
    {
        TrapVisualDefinition visuals = m_visualDatabase != null ? m_visualDatabase.FindVisualDefinition(definition.ID) : null;
        TrapUnlockDefinition unlock = m_unlockDatabase != null ? m_unlockDatabase.GetDefinitionByStringId(definition.ID, false) : null;
        return new Trap(this, definition, visuals, unlock, ownedByPlayer);
    }

    #endregion

    #region Collection

    public Trap GetTrapByStringId(string id)
    {
        Trap trap;
        if (id != null && m_trapsById.TryGetValue(id, out trap))
        {
            return trap;
        }
        return null;
    }

    public ICollectable GetCollectableById(string id)
    {
        return GetTrapByStringId(id);
    }

    // Unseen traps in the collection; only the owned ones when ownedOnly
    public int NewTrapCount(bool ownedOnly = false)
    {
        return CollectionState.Count(m_traps, c => c.IsNew && (!ownedOnly || c.IsOwned));
    }

    public int ReadyToLevelTrapCount()
    {
        return CollectionState.Count(m_traps, c => c.IsReadyToLevel);
    }

    public void MarkAllSeenInCollection()
    {
        for (int i = 0; i < m_traps.Count; i++)
        {
            m_traps[i].MarkSeen();
        }
    }

    // Makes the traps found in the location of this environment obtainable
    public void UnlockStartingTraps(int environmentIndex)
    {
        string locationId = CharacterManager.GetLocationId(environmentIndex);
        if (string.IsNullOrEmpty(locationId) || m_unlockDatabase == null)
        {
            return;
        }

        for (int i = 0; i < m_unlockDatabase.Count; i++)
        {
            TrapUnlockDefinition unlock = m_unlockDatabase[i];
            Trap trap = GetTrapByStringId(unlock.ID);
            if (trap != null && unlock.LocationId == locationId && trap.CanBeUnlocked)
            {
                trap.Unlock();
            }
        }
    }

    // Recharges all the trap's charges for premium currency
    public bool RechargeTrap(Trap trap, string source)
    {
        if (trap == null)
        {
            return false;
        }

        int cost = trap.CalculateTotalRechargePrice();
        if (cost <= 0)
        {
            return false;
        }

        Wallet wallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);
        if (!wallet.Spend(cost, EconomyTracking.Context.Quick_Revive))
        {
            StartCoroutine(NotEnoughGemsPopup.ShowCoroutine(this));
            return false;
        }

        trap.RefillCharges();
        return true;
    }

    public void OnTrapAdopted(Trap trap)
    {
        CollectionState.TrackAdopted(trap);
        RaiseNewStatusChanged();
    }

    public void OnTrapLevelledUp(Trap trap)
    {
        if (OnTrapPurchased != null)
        {
            OnTrapPurchased(trap, trap.Level);
        }
        CollectionState.TrackLevelledUp(trap);
        RaiseNewStatusChanged();
    }

    public void RaiseNewStatusChanged()
    {
        if (OnNewStatusChanged != null)
        {
            OnNewStatusChanged();
        }
    }

    #endregion

    #region Updates

    // Recharges the player's traps, and runs the traps of the defense setup in play
    public void UpdateTime(double deltaTime)
    {
        m_updating.Clear();
        for (int i = 0; i < m_traps.Count; i++)
        {
            if (m_traps[i].IsOwned)
            {
                m_traps[i].Recharge(deltaTime);
                m_traps[i].RefreshAssignedState();
            }
        }

        DefenseSetup setup = CharacterManager.GetCurrentSetup();
        if (setup != null)
        {
            List<ISpellTarget> traps = setup.GetTrapSpellTargets();
            for (int i = 0; i < traps.Count; i++)
            {
                Trap trap = traps[i] as Trap;
                if (trap != null && !m_updating.Contains(trap))
                {
                    m_updating.Add(trap);
                }
            }
        }

        for (int i = 0; i < m_updating.Count; i++)
        {
            m_updating[i].RefreshAssignedState();
            m_updating[i].UpdateTime(deltaTime);
        }
    }

    // Time spent away from the game recharges the player's traps
    public void AddTime(double deltaTime)
    {
        for (int i = 0; i < m_traps.Count; i++)
        {
            if (m_traps[i].IsOwned)
            {
                m_traps[i].Recharge(deltaTime);
            }
        }
    }

    #endregion

    #region Profile

    public void SaveProfile()
    {
        for (int i = 0; i < m_traps.Count; i++)
        {
            m_traps[i].SaveProfile();
        }
    }

    public void LoadProfile()
    {
        for (int i = 0; i < m_traps.Count; i++)
        {
            m_traps[i].LoadProfile();
        }
    }

    public void PostLoadProfile()
    {
        RaiseNewStatusChanged();
    }

    #endregion
}
