using System;
using System.Collections.Generic;
using AppServer;
using Clicker.Core;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// Loads the monsters (CharacterDatabase) and the spell data, holds the player's defenders and their collection
/// state, finds the defender of a room, and places raiders in the attack slots in front of it.
/// </summary>
public class CharacterManager : MonoBehaviour, IInitialised, IDataLoadable, IProfileDelegate, ICollectableManager
{
    private const string IMMORTAL_KEY = "DefendersImmortal";

    // Attack slots per range band in front of a defender
    private const int SLOTS_PER_BAND = 3;
    private const float SLOT_SPACING = 0.04f;
    private const float QUEUE_DISTANCE = 0.65f;

    // Distance (in room units) in front of the defender of each range band (melee, midrange, ranged)
    private static readonly float[] s_bandDistance = { 0.12f, 0.3f, 0.5f };

    private CharacterDatabase m_characterDatabase;
    private CharacterVisualDatabase m_visualDatabase;
    private SpellDatabase m_spellDatabase;
    private SpellEffectDatabase m_spellEffectDatabase;

    private List<Defender> m_defenders = new List<Defender>();
    private Dictionary<string, Defender> m_defendersById = new Dictionary<string, Defender>();
    private Dictionary<long, Raider[,]> m_attackSlots = new Dictionary<long, Raider[,]>();

    private bool m_defendersImmortal;
    private bool m_inRemoteDungeon;

    public event Action OnNewStatusChanged;

    // A defender was levelled up, with its new level
    public event Action<Defender, int> OnDefenderPurchased;

    public string Id
    {
        get { return GetType().Name; }
    }

    public CharacterDatabase CharacterDatabase
    {
        get { return m_characterDatabase; }
    }

    // The characters' unlock locations are part of their definitions
    public CharacterDatabase CharacterUnlockDatabase
    {
        get { return m_characterDatabase; }
    }

    public SpellDatabase SpellDatabase
    {
        get
        {
            if (m_spellDatabase == null)
            {
                m_spellDatabase = new ResourceDataLoader().Load<SpellDatabase>(SpellDatabase.ResourcesDataFile);
            }
            return m_spellDatabase;
        }
    }

    public SpellEffectDatabase SpellEffectDatabase
    {
        get
        {
            if (m_spellEffectDatabase == null)
            {
                m_spellEffectDatabase = new ResourceDataLoader().Load<SpellEffectDatabase>(SpellEffectDatabase.ResourcesDataFile);
            }
            return m_spellEffectDatabase;
        }
    }

    public List<Defender> Defenders
    {
        get { return m_defenders; }
    }

    public bool DefendersImmortal
    {
        get { return m_defendersImmortal; }
        set { m_defendersImmortal = value; }
    }

    public bool InPvPDefenseSetup
    {
        get
        {
            DefenseSetupManager setupManager = ManagerCollection.Get<DefenseSetupManager>();
            return setupManager != null && setupManager.SetupType == DefenseSetupType.OwnPvPDefense;
        }
    }

    public bool InOwnDungeon
    {
        get { return EnvironmentManager.IsInOwnDungeon && !m_inRemoteDungeon; }
    }

    // A newly bought location makes its defenders obtainable
    public void Initialise()
    {
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (generators != null)
        {
            generators.OnGeneratorGroupPurchased += UnlockStartingDefenders;
        }
    }

    public void Shutdown()
    {
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (generators != null)
        {
            generators.OnGeneratorGroupPurchased -= UnlockStartingDefenders;
        }
    }

    #region Data

    public void LoadData(IDataLoader loader)
    {
        loader.Load<SpellDatabase>(SpellDatabase.ResourcesDataFile, ref m_spellDatabase);
        loader.Load<SpellEffectDatabase>(SpellEffectDatabase.ResourcesDataFile, ref m_spellEffectDatabase);
        loader.Load<CharacterDatabase>(CharacterDatabase.ResourcesDataFile, ref m_characterDatabase);
        loader.Load<CharacterVisualDatabase>(CharacterVisualDatabase.ResourcesDataFile, ref m_visualDatabase);

        for (int i = 0; i < m_defenders.Count; i++)
        {
            m_defenders[i].StopAllEffects();
        }
        m_defenders.Clear();
        m_defendersById.Clear();

        if (m_characterDatabase == null)
        {
            return;
        }
        for (int i = 0; i < m_characterDatabase.Count; i++)
        {
            CharacterDefinition definition = m_characterDatabase[i];
            if (definition.CanBeOwned && !m_defendersById.ContainsKey(definition.ID))
            {
                Defender defender = new Defender(this, definition, true);
                m_defenders.Add(defender);
                m_defendersById.Add(definition.ID, defender);
            }
        }
    }

    public CharacterVisualDefinition FindVisualsFromDefinition(CharacterDefinition definition)
    {
        if (definition == null || m_visualDatabase == null)
        {
            return null;
        }
        return m_visualDatabase.FindVisualDefinition(definition.ID);
    }

    #endregion

    #region Collection

    public Defender GetDefenderByStringId(string id)
    {
        Defender defender;
        if (id != null && m_defendersById.TryGetValue(id, out defender))
        {
            return defender;
        }
        return null;
    }

    public ICollectable GetCollectableById(string id)
    {
        return GetDefenderByStringId(id);
    }

    public List<Defender> GetOwnedDefenders()
    {
        return m_defenders.FindAll(d => d.IsOwned);
    }

    public int OwnedDefendersCount()
    {
        return CollectionState.Count(m_defenders, d => d.IsOwned);
    }

    public List<CharacterDefinition> GetUnlockedMonsters()
    {
        List<CharacterDefinition> result = new List<CharacterDefinition>();
        for (int i = 0; i < m_defenders.Count; i++)
        {
            if (m_defenders[i].IsUnlocked)
            {
                result.Add(m_defenders[i].Definition);
            }
        }
        return result;
    }

    // Unseen defenders in the collection; only the owned ones when ownedOnly
    public int NewDefenderCount(bool ownedOnly = false)
    {
        return CollectionState.Count(m_defenders, c => c.IsNew && (!ownedOnly || c.IsOwned));
    }

    public int ReadyToLevelDefenderCount()
    {
        return CollectionState.Count(m_defenders, c => c.IsReadyToLevel);
    }

    public void MarkAllSeenInCollection()
    {
        for (int i = 0; i < m_defenders.Count; i++)
        {
            m_defenders[i].MarkSeen();
        }
    }

    // Makes the defenders found in the location of this environment obtainable
    public void UnlockStartingDefenders(int environmentIndex)
    {
        string locationId = GetLocationId(environmentIndex);
        if (string.IsNullOrEmpty(locationId))
        {
            return;
        }

        for (int i = 0; i < m_defenders.Count; i++)
        {
            Defender defender = m_defenders[i];
            if (defender.Definition.UnlockLocation == locationId && defender.CanBeUnlocked)
            {
                defender.Unlock();
            }
        }
    }

    public void OnDefenderAdopted(Defender defender)
    {
        CollectionState.TrackAdopted(defender);
        RaiseNewStatusChanged();
    }

    public void OnDefenderLevelledUp(Defender defender)
    {
        if (OnDefenderPurchased != null)
        {
            OnDefenderPurchased(defender, defender.Level);
        }
        CollectionState.TrackLevelledUp(defender);
        RaiseNewStatusChanged();
    }

    public void RaiseNewStatusChanged()
    {
        if (OnNewStatusChanged != null)
        {
            OnNewStatusChanged();
        }
    }

    // ID of the location (generator group) of this environment
    public static string GetLocationId(int environmentIndex)
    {
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (generators == null || environmentIndex < 0 || environmentIndex >= generators.MaxGeneratorGroups)
        {
            return null;
        }
        CurrencyGeneratorGroup group = generators.GetCurrencyGeneratorGroup(environmentIndex);
        return group != null && group.Definition != null ? group.Definition.ID : null;
    }

    #endregion

    #region Rooms

    // The defender assigned to this room in the defense setup in play
    public Defender GetDefender(int environmentIndex, int roomIndex)
    {
        DefenseSetup setup = GetCurrentSetup();
        return setup != null ? setup.GetAssignedCharacter(environmentIndex, roomIndex) : null;
    }

    // Where the defender is placed in the defense setup in play
    public bool FindPlacement(Defender defender, out int environmentIndex, out int roomIndex)
    {
        environmentIndex = -1;
        roomIndex = -1;
        DefenseSetup setup = GetCurrentSetup();
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (setup == null || generators == null || defender == null)
        {
            return false;
        }

        for (int location = 0; location < generators.MaxGeneratorGroups; location++)
        {
            for (int room = 0; room < generators.MaxGeneratorsPerGroup; room++)
            {
                if (setup.GetAssignedCharacter(location, room) == defender)
                {
                    environmentIndex = location;
                    roomIndex = room;
                    return true;
                }
            }
        }
        return false;
    }

    public static DefenseSetup GetCurrentSetup()
    {
        DefenseSetupManager setupManager = ManagerCollection.Get<DefenseSetupManager>();
        return setupManager != null ? setupManager.GetCurrentDefenseSetup() : null;
    }

    public bool ReviveDefender(int environmentIndex, int roomIndex, string source)
    {
        Defender defender = GetDefender(environmentIndex, roomIndex);
        if (defender == null || defender.IsAlive())
        {
            return false;
        }

        int cost = defender.DetermineCostToReviveNow();
        Wallet wallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);
        if (cost > 0 && !wallet.Spend(cost, EconomyTracking.Context.Quick_Revive))
        {
            StartCoroutine(NotEnoughGemsPopup.ShowCoroutine(this));
            return false;
        }

        defender.Revive();
        return true;
    }

    // The monster shown for the player in PvP results: the strongest defender of the location, else the strongest owned
    public string GetAvatarMonsterID(int locationIndex)
    {
        Defender best = null;
        Defender bestInLocation = null;
        for (int i = 0; i < m_defenders.Count; i++)
        {
            Defender defender = m_defenders[i];
            if (!defender.IsOwned)
            {
                continue;
            }
            if (best == null || defender.Level > best.Level)
            {
                best = defender;
            }
            if (defender.GetActiveEnvironmentIndex() == locationIndex && (bestInLocation == null || defender.Level > bestInLocation.Level))
            {
                bestInLocation = defender;
            }
        }

        Defender avatar = bestInLocation ?? best;
        if (avatar != null)
        {
            return avatar.Definition.ID;
        }
        return m_defenders.Count > 0 ? m_defenders[0].Definition.ID : string.Empty;
    }

    #endregion

    #region Remote dungeons

    public Defender CreateRemoteDefender(string id)
    {
        CharacterDefinition definition = m_characterDatabase != null ? m_characterDatabase.GetDefinitionByStringId(id, false) : null;
        return definition != null ? new Defender(this, definition, false) : null;
    }

    public bool MonstersAreValid(UserState userState)
    {
        if (userState == null || userState.mon == null)
        {
            return false;
        }

        for (int i = 0; i < userState.mon.Count; i++)
        {
            Monster monster = userState.mon[i];
            Defender defender = GetDefenderByStringId(monster.id);
            if (defender == null || monster.lvl < 1 || monster.lvl > defender.Definition.MaxLevel)
            {
                return false;
            }
        }
        return true;
    }

    // While in an opponent's dungeon the player's own defenders are out of play
    public void LoadRemoteDungeon(UserState userState)
    {
        m_inRemoteDungeon = true;
        for (int i = 0; i < m_defenders.Count; i++)
        {
            m_defenders[i].StopAllEffects();
        }
    }

    public void RestoreLocalDungeon()
    {
        m_inRemoteDungeon = false;
        m_attackSlots.Clear();
    }

    #endregion

    #region Attack slots

    public void AssignAttackerToSlot(Raider raider)
    {
        Raider[,] slots = GetSlots(raider.EnvironmentIndex, raider.RoomIndex);
        int preferredBand = Mathf.Clamp((int)raider.Definition.AttackRange, 0, s_bandDistance.Length - 1);
        for (int band = preferredBand; band >= 0; band--)
        {
            for (int index = 0; index < SLOTS_PER_BAND; index++)
            {
                if (slots[band, index] == null)
                {
                    slots[band, index] = raider;
                    raider.SlotIndex = index;
                    raider.SlotRangeBand = (Range)band;
                    return;
                }
            }
        }
    }

    public void VacateSlot(Raider raider)
    {
        foreach (Raider[,] slots in m_attackSlots.Values)
        {
            for (int band = 0; band < slots.GetLength(0); band++)
            {
                for (int index = 0; index < SLOTS_PER_BAND; index++)
                {
                    if (slots[band, index] == raider)
                    {
                        slots[band, index] = null;
                    }
                }
            }
        }
    }

    // Whether the raider's slot is in another room, or a slot nearer the front of its band has come free
    public bool ShouldRaiderMoveForward(Raider raider)
    {
        if (raider.SlotIndex < 0)
        {
            return false;
        }

        Raider[,] slots = GetSlots(raider.EnvironmentIndex, raider.RoomIndex);
        int band = Mathf.Clamp((int)raider.SlotRangeBand, 0, s_bandDistance.Length - 1);
        if (slots[band, raider.SlotIndex] != raider)
        {
            return true;
        }
        for (int index = 0; index < raider.SlotIndex; index++)
        {
            if (slots[band, index] == null)
            {
                return true;
            }
        }
        return false;
    }

    // Room position the raider attacks from: its slot in front of the room's defender, or the queue behind the slots
    public float DetermineAttackSlotPosition(Raider raider)
    {
        Defender defender = GetDefender(raider.EnvironmentIndex, raider.RoomIndex);
        float defenderPosition = defender != null ? defender.RoomPosition : Defender.ROOM_POSITION;
        if (raider.SlotIndex < 0)
        {
            return Mathf.Clamp(defenderPosition - QUEUE_DISTANCE, 0.02f, 1f);
        }

        int band = Mathf.Clamp((int)raider.SlotRangeBand, 0, s_bandDistance.Length - 1);
        return Mathf.Clamp01(defenderPosition - s_bandDistance[band] - raider.SlotIndex * SLOT_SPACING);
    }

    private Raider[,] GetSlots(int environmentIndex, int roomIndex)
    {
        long key = ((long)environmentIndex << 32) | (uint)roomIndex;
        Raider[,] slots;
        if (!m_attackSlots.TryGetValue(key, out slots))
        {
            slots = new Raider[s_bandDistance.Length, SLOTS_PER_BAND];
            m_attackSlots.Add(key, slots);
        }
        return slots;
    }

    #endregion

    #region Profile

    public void SaveProfile()
    {
        KeyValueStorage.SetValue(IMMORTAL_KEY, m_defendersImmortal);
        for (int i = 0; i < m_defenders.Count; i++)
        {
            m_defenders[i].SaveProfile();
        }
    }

    public void LoadProfile()
    {
        m_defendersImmortal = (bool)KeyValueStorage.GetValue(IMMORTAL_KEY, false);
        for (int i = 0; i < m_defenders.Count; i++)
        {
            m_defenders[i].LoadProfile();
        }
    }

    public void PostLoadProfile()
    {
        RaiseNewStatusChanged();
    }

    #endregion
}
