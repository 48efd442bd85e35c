/*
 * Runs the game's raids with one Audit and one PVPRaid object, both created once in Initialise and
 * reused, and m_currentRaid pointing at whichever was begun last. Starting a raid takes a
 * RaidingParty from a small pool and fires OnRaidStarted. Each tick, UpdateTime advances
 * projectiles, defenders and both raid objects, and a raid that reaches Completing is ended. An
 * ended audit runs a coroutine that waits for popups to close, hands its result to
 * RaidRewardManager and starts the reward flow, whose finish calls EndRewardsFlow to clean the
 * audit up; PvP raids are cleaned up through CleanUpPvPRaid instead. Win counts per prestige are
 * zeroed by the prestige event and stored through KeyValueStorage.
 */
using Clicker.Core;
using Fabric.Crashlytics;
using MelriLor.Core.Storage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class RaidManager : MonoBehaviour, IInitialised, IUpdatable, IProfileDelegate
{
    /// <summary>
    /// OnRaidStarted fires after Begin in both start methods, OnRaidEnded fires from RaidEnded, and
    /// OnRaidCleanUp fires from CleanUpRaid before the environment's generators are switched back
    /// on.
    /// </summary>
    public Action<Raid> OnRaidStarted;
    public Action<Raid> OnRaidEnded;
    public Action<Raid> OnRaidCleanUp;
    public Action OnRaidAllRaidsFinished;
    public Action<Raid> OnRaidStatusUpdated;

    /// <summary>
    /// Fired from EndRaidCoroutine after the audit's result has been queued with the reward
    /// manager.
    /// </summary>
    public Action<Audit> OnAuditEnded;

    public Action<Projectile> OnProjectileAdded;
    public Action<Projectile> OnProjectileRemoved;
    /// <summary>
    /// Raised by RaidProjectile.SpawnImpact with the impact's world position; the removal event
    /// below is raised by RaidProjectileImpact when its animation completes.
    /// </summary>
    public Action<Projectile, Vector3> OnProjectileImpactAdded;
    public Action<RaidProjectileImpact> OnProjectileImpactRemoved;

    public Action OnRewardsClaimed;

    /// <summary>
    /// Upper bound on parties kept in m_raidingPartyPool; a party returned while the pool is full
    /// is cleaned up but not stored.
    /// </summary>
    private const int MAX_RAIDING_PARTIES = 1;

    [SerializeField]
    private PVPRaidUI m_raidUIPrefab;


    [Header("Templates")]
    [SerializeField]
    private GameObject m_attackerTemplate;
    [SerializeField]
    private GameObject m_defenderTemplate;
    [SerializeField]
    private GameObject m_projectileTemplate;
    [SerializeField]
    private GameObject m_trapTemplate;

    /// <summary>
    /// Count of purchased generators an environment needs before it can be raided; any purchased
    /// rooms count, not the first ones.
    /// </summary>
    [SerializeField]
    private int m_roomsRequiredForRaid = 4;

    /// <summary>
    /// Advanced on every unpaused tick in UpdateTime and fed with the projectiles that defenders
    /// have queued.
    /// </summary>
    ProjectileManager m_projectiles = new ProjectileManager();
    private Stack<RaidingParty> m_raidingPartyPool = new Stack<RaidingParty>(MAX_RAIDING_PARTIES);

    private RaidRewardManager m_rewardsManager;

    /// <summary>
    /// Both raid objects live as long as the manager and are reused through Begin and CleanUp;
    /// m_currentRaid is set when either starts and is cleared only by CleanUpPvPRaid.
    /// </summary>
    private Audit m_audit;
    private PVPRaid m_pvpRaid;
    Raid m_currentRaid;

    /// <summary>
    /// Wins since the last prestige, split by raid kind; zeroed in OnPrestige and persisted by
    /// SaveProfile and LoadProfile.
    /// </summary>
    int m_pvpRaidsWonThisPrestige;
    int m_auditRaidsWonThisPrestige;

    /// <summary>
    /// Manual pause, checked before any popup rule in RaidShouldPause.
    /// </summary>
    bool m_paused = false;

    public GameObject AttackerTemplate { get { return m_attackerTemplate; } }
    public GameObject DefenderTemplate { get { return m_defenderTemplate; } }
    public GameObject ProjectileTemplate { get { return m_projectileTemplate; } }
    public GameObject TrapTemplate { get { return m_trapTemplate; } }

    public int TotalRaidsWonThisPrestige { get { return m_auditRaidsWonThisPrestige + m_pvpRaidsWonThisPrestige; } }

    public int AuditRaidsWonThisPrestige { get { return m_auditRaidsWonThisPrestige; } }

    public int PVPRaidsWonThisPrestige { get { return m_pvpRaidsWonThisPrestige; } }

    public PVPRaidUI PVPRaidUI { get { return m_raidUIPrefab; } }

    /// <summary>
    /// True while audit results are queued or the summary coroutine is still running.
    /// </summary>
    public bool InRewardSequence { get { return m_rewardsManager.InRewardSequence; } }

    public bool Paused { get { return m_paused; } set { m_paused = value; } }


    /// <summary>
    /// Must run before any other raid call, since it creates the reward manager component and both
    /// raid objects that the other methods use. It also subscribes OnPrestige so an ongoing audit
    /// is cleaned up and the win counters are zeroed on prestige; Shutdown removes that handler.
    /// </summary>
    public void Initialise()
    {
        ManagerCollection.Get<PrestigeManager>().OnPrestigeDataPass += OnPrestige;
        m_rewardsManager = gameObject.AddComponent<RaidRewardManager>();
        m_rewardsManager.Initialise(this);

        m_audit = new Audit();
        m_pvpRaid = new PVPRaid();
    }

    public void Shutdown()
    {
        ManagerCollection.Get<PrestigeManager>().OnPrestigeDataPass -= OnPrestige;
    }

    /// <summary>
    /// Begins the shared audit with a pooled party and makes it the current raid. It makes no
    /// eligibility check of its own and always returns true.
    /// </summary>
    public bool StartAuditAtEnvironment(RaidDefinition definition, int levelOffset, Clicker.Core.CurrencyGeneratorGroup environment)
    {
        RaidingParty attackingParty = TakeRaidingParty();

        m_audit.Begin(definition, levelOffset, attackingParty, environment);
        m_currentRaid = m_audit;

        if (OnRaidStarted != null)
        {
            OnRaidStarted.Invoke(m_audit);
        }
        
        return true;
    }

    /// <summary>
    /// Shared end notification for both raid kinds: listeners first, then the mission tracker. It
    /// does no cleanup; PostponeActiveRaids follows it with CleanUpRaid, while normal endings clean
    /// up only after the rewards.
    /// </summary>
    void RaidEnded(Raid raid)
    {
        if (OnRaidEnded != null)
        {
            OnRaidEnded.Invoke(raid);
        }

        ManagerCollection.Get<MissionManager>().Tracker.OnRaidFinished(raid);
    }

    /// <summary>
    /// Returns at once for a null or Inactive raid. Otherwise it notifies listeners, reactivates
    /// every generator slot in the raid's environment that UpdateTime may have switched off, cleans
    /// up the raid and returns its party to the pool.
    /// </summary>
    void CleanUpRaid(Raid raid)
    {
        if(!IsActive(raid))
        {
            return;
        }

        if (OnRaidCleanUp != null)
        {
            OnRaidCleanUp.Invoke(raid);
        }

        CurrencyGeneratorManager roomManager = ManagerCollection.Get<CurrencyGeneratorManager>();
        for (int i = 0; i < roomManager.MaxGeneratorsPerGroup; i++)
        {
            CurrencyGenerator generator = roomManager.GetGenerator(raid.Environment.Index, i);
            generator.IsActive = true;
        }

        raid.CleanUp();

        ReturnRaidingParty(raid.RaidingParty);
    }

    /// <summary>
    /// Allows an audit only when the audit object is Inactive, the group exists and is purchased,
    /// and at least m_roomsRequiredForRaid of its generators are purchased. Example: with the
    /// default of 4 and generators purchased as yes, no, yes, yes, yes, the count reaches 4 at the
    /// fifth generator and the method returns true there.
    /// </summary>
    private bool IsValidRaidEnvironment(int environmentIndex)
    {
        if (m_audit.CurrentState != Raid.State.Inactive)
        {
            return false;
        }

        CurrencyGeneratorGroup environment = ManagerCollection.Get<CurrencyGeneratorManager>().GetCurrencyGeneratorGroup(environmentIndex);

        if (environment == null || !environment.IsPurchased)
        {
            return false;
        }

        List<CurrencyGenerator> generators = environment.Generators;
        int purchased = 0;

        for (int i = 0; i < generators.Count; i++)
        {
            if (generators[i].IsPurchased)
            {
                purchased++;
                if (purchased >= m_roomsRequiredForRaid)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Applies the same purchased-room count as IsValidRaidEnvironment, but only to the generator
    /// group at index 0.
    /// </summary>
    public bool IsEnoughRoomsUnlockedForRaidsAnywhere()
    {
        CurrencyGeneratorGroup environment = ManagerCollection.Get<CurrencyGeneratorManager>().GetCurrencyGeneratorGroup(0);

        List<CurrencyGenerator> generators = environment.Generators;
        int purchased = 0;

        for (int i = 0; i < generators.Count; i++)
        {
            if (generators[i].IsPurchased)
            {
                purchased++;
                if (purchased >= m_roomsRequiredForRaid)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The coroutine sets Complete before its first yield, so the Completing checks in later ticks
    /// and any repeated call start no second coroutine.
    /// </summary>
    public void EndAudit(Audit audit)
    {
        if (audit.CurrentState != Raid.State.Complete)
        {
            StartCoroutine(EndRaidCoroutine(audit));
        }
    }

    /// <summary>
    /// EndPvPRaid sets Complete at once, so a repeated call does nothing.
    /// </summary>
    public void EndRaid(PVPRaid raid)
    {
        if (raid.CurrentState != Raid.State.Complete)
        {
            EndPvPRaid(raid);
        }
    }

    /// <summary>
    /// Sets Complete at once, then waits until no popup or section is open before recording the
    /// result. Input is blocked while the result is queued, the win is counted and RaidEnded fires,
    /// and it is released after 1.1 seconds. Listeners then hear that all raids finished, and the
    /// reward flow starts, which ends in EndRewardsFlow.
    /// </summary>
    private IEnumerator EndRaidCoroutine(Audit raid)
    {
        raid.CurrentState = Raid.State.Complete;

        yield return new WaitUntil(() => ManagerCollection.Get<SceneTransitionManager>().CurrentPopupOrSectionType == PopupType.None);

        if(raid == null)
        {
            Crashlytics.RecordCustomException("NullReferenceException", "Missing Raid reference", new StackTrace());
        }

        InputManager input = ManagerCollection.Get<InputManager>();
        if (input == null)
        {
            Crashlytics.RecordCustomException("NullReferenceException", "Missing InputManager reference", new StackTrace());
        }

        input.DisableSystem(InputBlockFlags.RaidResults);

        if (m_rewardsManager == null)
        {
            Crashlytics.RecordCustomException("NullReferenceException", "Missing RewardsManager reference", new StackTrace());
        }
        m_rewardsManager.AddCompletedAudit(raid);

        OnAuditEnded.Invoke(raid);

        // For an audit, the player has won when IsDefeated returns true for it.
        bool playerSuccess = raid.IsDefeated();
        if (playerSuccess)
        {
            m_auditRaidsWonThisPrestige += 1;
        }

        RaidEnded(raid);

        yield return new WaitForSeconds(1.1f);

        // unblock input since there's a delay till the summary screen appears.
        input.EnableSystem(InputBlockFlags.RaidResults);

        if (OnRaidAllRaidsFinished != null)
        {
            OnRaidAllRaidsFinished.Invoke();
        }
            
        m_rewardsManager.StartRewardsFlow();
    }

    /// <summary>
    /// Called by RaidRewardManager when its summary coroutine finishes, and by CleanUpPvPRaid. The
    /// audit is cleaned up only when it is both current and Complete, so a PvP cleanup leaves a
    /// running audit alone; OnRewardsClaimed fires in every case.
    /// </summary>
    public void EndRewardsFlow()
    {
        if (ReferenceEquals(m_currentRaid, m_audit) && m_audit.CurrentState == Raid.State.Complete)
        {
            CleanUpRaid(m_audit);
        }

        if (OnRewardsClaimed != null)
        {
            OnRewardsClaimed.Invoke();
        }
    }
    
    /// <summary>
    /// Linear search that returns true on the first match and false for an empty list.
    /// </summary>
    static bool Any<T>(List<T> list, Func<T, bool> pred)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (pred(list[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reuses a pooled party when there is one, otherwise creates a new one.
    /// </summary>
    RaidingParty TakeRaidingParty()
    {
        RaidingParty raidParty = null;

        if (m_raidingPartyPool.Count > 0)
        {
            raidParty = m_raidingPartyPool.Pop();
        }
        else
        {
            raidParty = new RaidingParty();
        }

        return raidParty;
    }

    /// <summary>
    /// Null is ignored. A party is always cleaned up before pooling, and once the pool holds
    /// MAX_RAIDING_PARTIES it is not kept.
    /// </summary>
    void ReturnRaidingParty(RaidingParty raidingParty)
    {
        if (raidingParty != null)
        {
            raidingParty.CleanUp();

            if (m_raidingPartyPool.Count < MAX_RAIDING_PARTIES)
            {
                m_raidingPartyPool.Push(raidingParty);
            }
        }
    }

    /// <summary>
    /// Only the audit is cleaned up here; CleanUpRaid skips it if it is already inactive.
    /// </summary>
    void OnPrestige()
    {
        CleanUpRaid(m_audit);
        m_pvpRaidsWonThisPrestige = 0;
        m_auditRaidsWonThisPrestige = 0;
    }

    /// <summary>
    /// The raid pauses for the manual flag or when one of the listed popups is on top. The two
    /// ad-related popups pause it only while an ad is playing, and every other popup type, None
    /// included, lets it run.
    /// </summary>
    public bool RaidShouldPause()
    {
        if(Paused)
        {
            return true;
        }

        SceneTransitionManager transitionManager = ManagerCollection.Get<SceneTransitionManager>();

        bool pause = false;
        switch (transitionManager.CurrentPopupOrSectionType)
        {
            case PopupType.CloudConflict:
            case PopupType.SocialShare:
            case PopupType.DefenderSelect:
            case PopupType.CollectableInfo:
            case PopupType.PvPBattlePause:
            case PopupType.PvPMatchmaking:
            case PopupType.LimitedTimeOffer:
            case PopupType.LimitedTimeEvent:
                {
                    pause = true;
                }
                break;
            case PopupType.CourierIVI:
            case PopupType.SuperCharger:
                {
                    AdvertisingManager ads = ManagerCollection.Get<AdvertisingManager>();
                    pause = ads.IsPlaying;
                }
                break;
            default:
                break;
        }
        return pause;
    }

    /// <summary>
    /// IsInRaid checks whichever raid is current, while IsPvP checks the PvP object directly,
    /// whether or not it is current.
    /// </summary>
    public bool IsInRaid()
    {
        return IsActive(m_currentRaid);
    }

    public Raid GetCurrentRaid()
    {
        return m_currentRaid;
    }

    public bool IsPvP()
    {
        return IsActive(m_pvpRaid);
    }

    public PVPRaid GetCurrentPvPRaid()
    {
        return m_pvpRaid;
    }

    /// <summary>
    /// Ends and cleans up the current raid at once, skipping the reward flow. With
    /// isDueToScheduleConflict, the win state is set to Conflict first, so RaidEnded listeners and
    /// the mission tracker see that outcome.
    /// </summary>
    public void PostponeActiveRaids(bool isDueToScheduleConflict = false)
    {
        var raid = GetCurrentRaid();
        if (IsActive(raid))
        {
            if (isDueToScheduleConflict)
            {
                raid.SetWinCondition(Raid.WinState.Conflict);
            }

            RaidEnded(raid);
            CleanUpRaid(raid);
        }
    }

    /// <summary>
    /// Always returns m_pvpRaid, which becomes the current raid after Begin.
    /// </summary>
    public Raid StartPvPRaid(PvPRaidSetup setup, List<Character> raiders, List<SpellCard> spellCards)
    {
        Raid raid = null;

        // make sure there are no active raids before starting another
        PostponeActiveRaids();

        int environment = setup.EnvironmentIndex;
        DKCLog.Debug("Started PVP raid in environment index {0}", environment);

        RaidingParty attackingParty = TakeRaidingParty();
        
        m_pvpRaid.Begin(
            raiders, 
            spellCards,
            attackingParty,
            setup);

        raid = m_currentRaid = m_pvpRaid;

        if (OnRaidStarted != null)
        {
            OnRaidStarted.Invoke(m_pvpRaid);
        }

        return raid;
    }

    /// <summary>
    /// Spawns the next queued raider while the PvP raid is in a raiding state and reports whether
    /// any remain. The count is read before spawning, so a queue of 3 returns true and a queue of 1
    /// returns false. Outside a raiding state nothing spawns and false is returned.
    /// </summary>
    public bool SpawnNextPvPRaider()
    {

        bool moreRaiders = false;
        if (IsRaiding(m_pvpRaid))
        {
            moreRaiders = m_pvpRaid.RaidingParty.SpawnQueueCount() > 1;//1 means this will spawn the last raider

            Raider drivingRaider = m_pvpRaid.RaidingParty.SpawnNext();
            ManagerCollection.Get<CollectionSoundManager>().PlayPokeSound(drivingRaider, CollectionAudioKey.Poke);
        }

        return moreRaiders;
    }

    /// <summary>
    /// Spawns the given character only in a raiding state; the result is true when Spawn returned
    /// an object.
    /// </summary>
    public bool SpawnPvPRaider(Character character)
    {

        if (IsRaiding(m_pvpRaid))
        {
            return m_pvpRaid.RaidingParty.Spawn(character) != null;
        }

        return false;
    }

    /// <summary>
    /// A PvP win is counted only when the raid is victorious and the energy manager still allows
    /// more keys to be earned. Cleanup is left to CleanUpPvPRaid.
    /// </summary>
    void EndPvPRaid(Raid raid)
    {
        raid.CurrentState = Raid.State.Complete;

        EnergyManager em = ManagerCollection.Get<EnergyManager>();
        
        bool playerPVPSuccess = (raid.IsVictorious() && em.CanEarnMoreKeys());
        if (playerPVPSuccess)
        {
            m_pvpRaidsWonThisPrestige += 1;
        }

        if (m_pvpRaid != raid)
        {
            DKCLog.Error("Non-current pvp raid ended");
        }

        RaidEnded(raid);

        if (OnRaidAllRaidsFinished != null)
        {
            OnRaidAllRaidsFinished.Invoke();
        }
    }

    /// <summary>
    /// Clears m_currentRaid only when it is this raid, then cleans up and runs EndRewardsFlow,
    /// which also fires OnRewardsClaimed.
    /// </summary>
    public void CleanUpPvPRaid(Raid raid)
    {
        if (ReferenceEquals(m_currentRaid, raid))
        {
            m_currentRaid = null;
        }
        else
        {
            DKCLog.Error("Non-current pvp raid cleaned up");
        }

        CleanUpRaid(raid);
        EndRewardsFlow();
    }

    bool IsInRoomAndIsInState(Raider raider, int roomIndex, Raider.State state)
    {
        return raider.RoomIndex == roomIndex && raider.CurrentState == state;
    }

    /// <summary>
    /// Static so it can be passed as the PredicateEnumerator's filter, with the room index as its
    /// argument.
    /// </summary>
    public static bool IsInRoom(Raider raider, int roomIndex)
    {
        return raider.RoomIndex == roomIndex;
    }

    /// <summary>
    /// Filters the current raid's alive raiders by room index only; with no active raid it returns
    /// an empty enumerator.
    /// </summary>
    public PredicateEnumerator<Raider, int> RaidersInRoom(int environmentIndex, int roomIndex)
    {
        PredicateEnumerator<Raider, int> enumerator;

        if (IsActive(m_currentRaid))
        {
            List<Raider> raiders = m_currentRaid.RaidingParty.AliveRaiders;

            enumerator = new PredicateEnumerator<Raider, int>(raiders, IsInRoom, roomIndex);
        }
        else
        {
            enumerator = new PredicateEnumerator<Raider, int>();
        }

        return enumerator;
    }

    /// <summary>
    /// Clears the effect from dead raiders as well as alive ones, so a raider that died while
    /// affected is also cleared.
    /// </summary>
    public void ClearOngoingEffect(ulong id)
    {
        if(IsActive(m_currentRaid))
        {
            for (int j = 0; j < m_currentRaid.RaidingParty.AliveRaiders.Count; ++j)
            {
                Raider raider = m_currentRaid.RaidingParty.AliveRaiders[j];
                raider.ClearOngoingEffect(id);
            }

            for (int j = 0; j < m_currentRaid.RaidingParty.DeadRaiders.Count; ++j)
            {
                Raider raider = m_currentRaid.RaidingParty.DeadRaiders[j];
                raider.ClearOngoingEffect(id);
            }
        }
    }

    /// <summary>
    /// Active means any state but Inactive, including Complete while rewards are pending; IsRaiding
    /// is narrower.
    /// </summary>
    public static bool IsActive(Raid raid)
    {
        return raid != null && raid.CurrentState != Raid.State.Inactive;
    }

    [System.Obsolete("Multi raids are no longer a thing")]
    public SingleRaidEnumerator ActiveRaids() 
    {
        // to emulate existing behaviour, this will filter out inactive raids, possibly returning an empty enumeration
        // this should now be a very cheap way to get a truthy 'list' of current raids - just iterate over a set of 1

        return new SingleRaidEnumerator(m_currentRaid);
    }

    /// <summary>
    /// Only these four states count as raiding; Inactive, Completing and Complete do not.
    /// </summary>
    public static bool IsRaiding(Raid raid)
    {
        return raid != null
            && (raid.CurrentState == Raid.State.Starting
            || raid.CurrentState == Raid.State.Raiding
            || raid.CurrentState == Raid.State.Rampaging
            || raid.CurrentState == Raid.State.QuickVictory);
    }

    [System.Obsolete("Multi raids are no longer a thing")]
    public SingleRaidEnumerator RaidingRaids() 
    {
        // to emulate existing behaviour, this will filter out inactive and non-raiding raids, possibly returning an empty enumeration
        // this should now be a very cheap way to get a truthy 'list' of current raids where the current setup is actively raiding - just iterate over a set of 1

        return new SingleRaidEnumerator(m_currentRaid, Raid.State.Raiding);
    }

    /// <summary>
    /// The count is 0 or 1 because only m_currentRaid is tracked.
    /// </summary>
    public int RaidingRaidsCount()
    {
        return IsRaiding(m_currentRaid) ? 1 : 0;
    }

    public int ActiveRaidsCount()
    {
        return IsActive(m_currentRaid) ? 1 : 0;
    }

    public Audit GetCurrentAudit()
    {
        return m_audit;
    }

    /// <summary>
    /// True for any non-Inactive current raid in that environment, including one that is Complete
    /// and awaiting rewards.
    /// </summary>
    public bool EnvironmentIsBeingRaided(int environmentIndex)
    {
        return GetRaidInEnvironmentStatus(environmentIndex) != Raid.State.Inactive;
    }

    public Raid GetRaidInEnvironment(int environmentIndex)
    {
        Raid raidInEnvironment = null;

        if (IsActive(m_currentRaid) && m_currentRaid.Environment.Index == environmentIndex)
        {
            raidInEnvironment = m_currentRaid;
        }

        return raidInEnvironment;
    }

    Raid.State GetRaidInEnvironmentStatus(int environmentIndex)
    {
        Raid.State state = Raid.State.Inactive;
        Raid raid = GetRaidInEnvironment(environmentIndex);

        if (raid != null)
        {
            state = raid.CurrentState;
        }

        return state;
    }

    /// <summary>
    /// A raid in Starting is moved to Raiding and the rest of that tick is skipped, so its first
    /// simulated update comes a tick later. A paused tick skips everything below, including
    /// projectiles and defenders.
    /// </summary>
    public void UpdateTime(double deltaTime)
    {
        if (m_currentRaid != null && m_currentRaid.CurrentState == Raid.State.Starting)
        {
            m_currentRaid.CurrentState = Raid.State.Raiding;
            return;
        }

        if (RaidShouldPause())
        {
            return;
        }

        m_projectiles.Update(deltaTime);

        // Defenders update and fire on every unpaused tick, whether or not a raid is running, and
        // all of a defender's queued projectiles spawn in the same tick.
        DefenseSetup setup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
        // Check the defenders for new projectiles
        List<Defender> defenders = setup.Defenders;

        for (int i = 0; i < defenders.Count; ++i)
        {
            Defender defender = defenders[i];
            defender.RaidUpdate(deltaTime);

            // Check if the defender wants a projectile
            while (defender.HasProjectilesQueued())
            {
                Character.ProjectileSpawn ps = defender.DequeueProjectile();
                m_projectiles.Spawn(defender, ps.Target);
            }
        }

        if(m_audit.CurrentState != Raid.State.Inactive)
        {
            m_audit.Update(deltaTime);

            // EndAudit moves the audit from Completing to Complete, so this branch runs once per
            // audit.
            if (m_audit.CurrentState == Raid.State.Completing)
            {
                EndAudit(m_audit);
            }
            else if (m_audit.CurrentState == Raid.State.Raiding)
            {
                // While raiding, slots beyond the furthest room reached stay active and those up
                // to it are switched off. With RoomIndexReached at 2, slots 0 to 2 are inactive
                // and slot 3 onward active. CleanUpRaid turns them all back on.
                CurrencyGeneratorManager roomManager = ManagerCollection.Get<CurrencyGeneratorManager>();
                for (int i = 0; i < roomManager.MaxGeneratorsPerGroup; i++)
                {
                    CurrencyGenerator generator = roomManager.GetGenerator(m_audit.Environment.Index, i);
                    generator.IsActive = (i > m_audit.RoomIndexReached);
                }
            }
        }

        if(m_pvpRaid.CurrentState != Raid.State.Inactive)
        {
            m_pvpRaid.Update(deltaTime);

            if(m_pvpRaid.CurrentState == Raid.State.Completing)
            {
                EndRaid(m_pvpRaid);
            }
        }
    }

    public void AddTime(double deltaTime)
    {

    }

    /// <summary>
    /// Profile identifier: the runtime class name.
    /// </summary>
    public string Id { get { return GetType().Name; } }

    /// <summary>
    /// The audit count is stored under the key without the PVP prefix.
    /// </summary>
    public void SaveProfile()
    {
        KeyValueStorage.SetValue("RaidManager_PVPRaidsWonThisPrestige", m_pvpRaidsWonThisPrestige);
        KeyValueStorage.SetValue("RaidManager_RaidsWonThisPrestige", m_auditRaidsWonThisPrestige);
    }

    /// <summary>
    /// A missing key yields 0, and the stored value is cast to int.
    /// </summary>
    public void LoadProfile()
    {
        m_pvpRaidsWonThisPrestige = (int)KeyValueStorage.GetValue("RaidManager_PVPRaidsWonThisPrestige", 0);
        m_auditRaidsWonThisPrestige = (int)KeyValueStorage.GetValue("RaidManager_RaidsWonThisPrestige", 0);
    }

    public void PostLoadProfile()
    {

    }

    /// <summary>
    /// Available from the component's context menu in the Unity editor; forwards to the PvP raid.
    /// </summary>
    [ContextMenu("SkipTimer")]
    public void SkipTimer()
    {
        if (m_pvpRaid != null)
        {
            m_pvpRaid.SkipTimer();
        }
    }
    /// <summary>
    /// Yields the wrapped raid at most once. The first MoveNext is true only when the raid is
    /// active and, if an expected state was given, in that state. Reset allows another pass.
    /// </summary>
    public struct SingleRaidEnumerator : IEnumerator<Raid>
    {
        private bool m_done;
        private Raid m_raid;
        private Raid.State? m_expectedState;

        public SingleRaidEnumerator(Raid raid, Raid.State? expectedState = null)
        {
            m_done = false;
            m_raid = raid;
            m_expectedState = expectedState;
        }

        public Raid Current { get { return m_raid; } }
        public bool MoveNext()
        {
            bool result = !m_done && IsActive(m_raid) && (!m_expectedState.HasValue || m_raid.CurrentState == m_expectedState || !m_expectedState.HasValue);
            // Set even when the result is false, so a failed first call ends the sequence.
            m_done = true;
            return result;
        }

        public void Reset()
        {
            m_done = false;
        }

        /// <summary>
        /// Access through the non-generic interface logs a warning before returning the same raid.
        /// </summary>
        object System.Collections.IEnumerator.Current
        {
            get
            {
                DKCLog.Warning("Accessed PredicateEnumerator using the IEnumerator interface!");
                return Current;
            }
        }

        public void Dispose()
        {
        }
    }
}
