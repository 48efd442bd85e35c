/*
 * Spawns, ticks and removes courier presents, decides which are visible, resolves taps on them,
 * and tracks the timed IVI spell and the daily free chest. Each UpdateTime advances the present
 * factory, spawns at most one kind of present, ticks live presents and destroys finished ones.
 * Basic presents are kept both in m_allPresents and in a per-environment lookup, while IVI
 * presents sit in m_allPresents and m_iviPresents only. Raids, prestige, environment changes and
 * going offline make couriers escape or refresh their visibility through handlers subscribed in
 * Start. Saving and loading forward to the factory and spell controller, plus the next free chest
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Localisation;
using Clicker.Core;

public class PresentManager : MonoBehaviour, IInitialised, IUpdatable, IDataLoadable, IProfileDelegate
{
    [SerializeField]
    private PresentFactory m_presentFactory = null;

    public event Action OnCourierAdded;
    public event Action<BasePresent> OnCourierTapped;
    /// <summary>
    /// Initialised with empty handlers so they can be invoked without a null check, as StartSpell
    /// and the spell handlers do.
    /// </summary>
    public event Action OnIVISpellStart = () => { };
    public event Action OnIVISpellEnded = () => { };

    private PresentDefinition m_randomIVIOne;
    private PresentDefinition m_randomIVITwo;
    private PresentSpells m_spells;

    #region Carrier Present Properties

    /// <summary>
    /// Before a profile load this is DateTime.MinValue, so ChestIsFree reports true.
    /// </summary>
    private DateTime m_nextFreeChest = default(DateTime); 
    /// <summary>
    /// Keyed by environment index and holding basic presents only; lists are created on demand in
    /// AddPresent and never removed.
    /// </summary>
    private Dictionary<int, List<BasePresent>> m_presentsLookup = new Dictionary<int, List<BasePresent>>();
    private List<BasePresent> m_allPresents = new List<BasePresent>();
    /// <summary>
    /// Filled by the factory in SpawnIVIPresents and always also present in m_allPresents, which is
    /// where they are ticked and cleaned up.
    /// </summary>
    private List<BasePresent> m_iviPresents = new List<BasePresent>();

    #endregion

    #region Getters

    public PresentDefinition IVIChoiceOne { get { return m_randomIVIOne; } }
    public PresentDefinition IVIChoiceTwo { get { return m_randomIVITwo; } }

    public PresentSpells SpellController { get { return m_spells; } }

    public PresentDatabase PresentDatabase { get { return m_presentFactory.PresentDatabase; } }
    public bool ChestIsFree { get { var t = GetCurrentTime(); return t > m_nextFreeChest; } }
    /// <summary>
    /// Negative once the chest is free, since the stored time is then in the past.
    /// </summary>
    public double SecondsToNextFreeChest { get { var t = GetCurrentTime(); return (m_nextFreeChest - t).TotalSeconds; } }

    #endregion

    private void Awake()
    {
        m_spells = new PresentSpells();
        m_spells.OnSpellStarted += HandleSpellStarted;
        m_spells.OnSpellEnded += HandleSpellEnded;
    }

    private IEnumerator Start()
    {
        // Subscriptions wait until the EnvironmentManager instance exists, so handlers are
        // attached at least one frame after Start begins.
        yield return new WaitWhile(() => { return SingletonInstance<EnvironmentManager>.Instance == null; });
        SingletonInstance<EnvironmentManager>.Instance.OnEnvironmentIndexChanged += EnvironmentChanged;
        ManagerCollection.Get<RaidManager>().OnRaidStarted += RaidStarted;
        ManagerCollection.Get<RaidManager>().OnRaidEnded += RaidEnded;
        ManagerCollection.Get<PrestigeManager>().OnPrestigeVisualPass += OnPrestige;
        ManagerCollection.Get<OnlineServiceManager>().OnInternetStateChanged += InternetStatusChanged;
    }

    #region IInitialised

    public void Initialise()
    {
        m_presentFactory.Initialise();
    }

    public void Shutdown()
    {
        m_presentFactory.Shutdown();
    }

    #endregion

    #region IUpdatable

    public void UpdateTime(double deltaTime)
    {
        m_presentFactory.UpdateDelta(deltaTime);

        // Basic presents take priority; an IVI spawn is only tried on ticks where no basic present
        // can spawn.
        if (m_presentFactory.CanSpawnBasicPresent)
        {
            SpawnBasicPresent();
        }
        else if (m_presentFactory.CanSpawnIVIPresent)
        {
            SpawnIVIPresents();
        }

        //Update Couriers
        for (int i = m_allPresents.Count - 1; i >= 0; --i)
        {
            var present = m_allPresents[i];
            if (!present.IsFinished)
            {
                present.UpdateTime(deltaTime);
            }
            else
            {
                // Finished presents are handed back to the factory and then removed from every
                // collection that holds them; iterating backwards keeps RemoveAt from skipping the
                // next entry.
                m_presentFactory.DestroyPresent(present);

                m_allPresents.RemoveAt(i);
                if (m_presentsLookup.ContainsKey(present.EnvironmentIndex))
                {
                    m_presentsLookup[present.EnvironmentIndex].Remove(present);
                }
                if (m_iviPresents.Contains(present))
                {
                    m_iviPresents.Remove(present);
                }
            }
        }

        m_spells.UpdateTime(deltaTime);
    }

    public void AddTime(double deltaTime)
    {
        m_spells.AddTime(deltaTime);
    }

    #endregion

    #region IProfileDelegate

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        m_presentFactory.SaveProfile();
        m_spells.SaveProfile();

        KeyValueStorage.SetValue("PresentManager.FreeChestTime", m_nextFreeChest);
    }

    public void LoadProfile()
    {
        m_presentFactory.LoadProfile();
        m_spells.LoadProfile();
        var currentTime = GetCurrentTime();
        // Without a saved value the chest becomes due at midnight of the current day, which makes
        // it free straight away.
        m_nextFreeChest = (DateTime)KeyValueStorage.GetValue("PresentManager.FreeChestTime", currentTime.Date);
    }

    public void PostLoadProfile()
    {
        m_presentFactory.PostLoadProfile();
        m_spells.PostLoadProfile();
    }

    #endregion

    public void LoadData(IDataLoader loader)
    {
        m_presentFactory.LoadData(loader);
    }

    #region Spawning

    public void SpawnBasicPresent()
    {
        if (!CanSpawnCouriersHere())
        {
            return;
        }

        // Most environments don't have enough content to require couriers.
        // This is a workaround to prevent those environments spawning couriers.
        int environmentCount = ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorGroupsUnlocked;
        // Walks down from the highest unlocked environment and stops at the first whose generator
        // 0 is purchased; with 4 groups unlocked and only environments 0 and 1 purchased, the
        // count ends at 2.
        for (; environmentCount > 0; --environmentCount)
        {
            if (ManagerCollection.Get<CurrencyGeneratorManager>().GetGenerator(environmentCount - 1, 0).IsPurchased)
            {
                break;
            }
        }

        if (environmentCount <= 0)
        {
            return;
        }

        // Unity's integer Range excludes the upper bound, so the example above picks environment 0
        // or 1.
        int index = UnityEngine.Random.Range(0, environmentCount);
        if (ManagerCollection.Get<RaidManager>().EnvironmentIsBeingRaided(index))
        {
            return;
        }

        var present = m_presentFactory.CreateBasicPresent(index);
        RefreshCourierVisiblity(present);
        AddPresent(present);
    }

    public void SpawnIVIPresents()
    {
        if (!CanSpawnCouriersHere())
        {
            return;
        }
        
        // The factory fills m_iviPresents itself and returns whether it spawned anything; the
        // entrance sound plays only for couriers that are visible.
        if (m_presentFactory.CreateIVIPresents(m_iviPresents))
        {
            CTAAnalyticGenerator.SendCourierEvent(CTAAnalyticGenerator.CountType.Impression);
            for (int i = 0; i < m_iviPresents.Count; ++i)
            {
                BasePresent present = m_iviPresents[i];
                if (RefreshCourierVisiblity(present))
                {
                    ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.Presents_Courier_Entrance, null, null, false, false, false);
                }

                // IVI presents are not added to the per-environment lookup and do not raise
                // OnCourierAdded.
                m_allPresents.Add(present);
            }
        }
    }

    private void AddPresent(BasePresent present)
    {
        m_allPresents.Add(present);
        if (!m_presentsLookup.ContainsKey(present.EnvironmentIndex))
        {
            m_presentsLookup.Add(present.EnvironmentIndex, new List<BasePresent>());
        }
        m_presentsLookup[present.EnvironmentIndex].Add(present);

        if (OnCourierAdded != null)
        {
            OnCourierAdded();
        }
    }

    #endregion

    #region Event Handling

    public void EnvironmentChanged()
    {
        RefreshAllCouriersVisibility();
    }

    /// <summary>
    /// Called externally to finish all the IVI couriers
    /// </summary>
    public void FinishAllIVICouriers()
    {
        for(int i = 0; i < m_iviPresents.Count; ++i)
        {
            // Escaping presents are removed later by UpdateTime once they report IsFinished.
            if (m_iviPresents[i].Definition.PresentType == PresentDefinition.Type.Ivi)
            {
                m_iviPresents[i].StartEscaping();
            }
        }
    }

    public void FinishStandaredCouriers()
    {
        for (int i = 0; i < m_allPresents.Count; ++i)
        {
            // Used on prestige so only basic couriers leave; IVI couriers are left in place.
            if (m_allPresents[i].Definition.PresentType == PresentDefinition.Type.Basic)
            {
                m_allPresents[i].StartEscaping();
            }
        }
    }

    public void OnPrestige()
    {
        FinishStandaredCouriers();
    }

    public void UserWatchedIVI()
    {
        m_presentFactory.OnIVIWatched();
    }

    #endregion

    #region IVI

    public void IVICourierTapped()
    {
        // No new choice is offered while a present spell is still running.
        if (m_spells.ActiveSpells.Count > 0)
        {
            return;
        }

        m_randomIVIOne = m_presentFactory.RandomDefinition(PresentDefinition.Type.Ivi, 1, null);
        // The first choice is passed in when picking the second, and the popup reads both through
        // IVIChoiceOne and IVIChoiceTwo.
        m_randomIVITwo = m_presentFactory.RandomDefinition(PresentDefinition.Type.Ivi, 2, m_randomIVIOne);

        ManagerCollection.Get<SceneTransitionManager>().ShowPopup(PopupType.CourierIVI);
    }

    /// <summary>
    /// Use to start a spell, setting requirements from a present
    /// </summary>
    /// <param name="spell">Spell.</param>
    public void StartSpell(SpellDefinition spell)
    {
        // AddSpell also raises OnSpellStarted, which HandleSpellStarted forwards, so
        // OnIVISpellStart fires twice for one successful start.
        if (m_spells.AddSpell(spell))
        {
            OnIVISpellStart();
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
    }

    #endregion

    #region Environment Switching

    public void RaidStarted(Raid raid)
    {
        if (raid.IsPvP())
        {
            return;
        }

        // Only couriers in the raided environment leave, both basic ones from the lookup and IVI
        // ones whose environment matches.
        int index = raid.Environment.Index;

        if (m_presentsLookup.ContainsKey(index))
        {
            List<BasePresent> envPresents = m_presentsLookup[index];
            for (int i = 0; i < envPresents.Count; ++i)
            {
                envPresents[i].StartEscaping();
            }
        }

        for (int i = m_iviPresents.Count - 1; i >= 0; --i)
        {
            if (m_iviPresents[i].EnvironmentIndex == index)
            {
                m_iviPresents[i].StartEscaping();
            }
        }
    }

    public void RaidEnded(Raid raid)
    {
        // the enter/exit animations normally handle the courier visiblity, but must manually refresh for PvP since there is no animation
        if (raid.IsPvP())
        {
            RefreshAllCouriersVisibility();
        }
    }

    public void RefreshAllCouriersVisibility()
    {
        // Only unlocked environment indices are visited, so lookup entries for higher indices are
        // not refreshed.
        int environmentCount = ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorGroupsUnlocked;
        for (int envIndex = 0; envIndex < environmentCount; ++envIndex)
        {
            if (m_presentsLookup.ContainsKey(envIndex))
            {
                var difEnvCouriers = m_presentsLookup[envIndex];
                for (int scenIndex = 0; scenIndex < difEnvCouriers.Count; ++scenIndex)
                {
                    RefreshCourierVisiblity(difEnvCouriers[scenIndex]);
                }
            }
        }

        for(int i = 0; i < m_iviPresents.Count; ++i)
        {
            RefreshCourierVisiblity(m_iviPresents[i]);
        }
    }

    public bool RefreshCourierVisiblity(BasePresent present)
    {
        bool canSpawnCouriers = CanSpawnCouriersHere();
        int currentEnvironment = EnvironmentManager.CurrentEnvironmentIndex;

        // A courier is shown only in the player's own dungeon, outside PvP defence setup, and only
        // in the environment currently on screen.
        bool showCourier = canSpawnCouriers && present.EnvironmentIndex == currentEnvironment;
        present.ToggleVisiblity(showCourier);
        return showCourier;
    }

    #endregion

    public void InternetStatusChanged(bool isOnline)
    {
        if(!isOnline)
        {
            // Coming back online does nothing here; going offline sends all IVI couriers away.
            FinishAllIVICouriers();
        }
    }

    #region Spell 

    private void HandleSpellStarted()
    {
        OnIVISpellStart();
    }

    private void HandleSpellEnded()
    {
        OnIVISpellEnded();
        // Saving after a spell ends lets the profile drop it, since SaveProfile stores only spells
        // with ongoing effects.
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    #endregion

    #region Dark Army Specific

    public bool PresentAreaTapped(Vector3 tappedScreenPosition)
    {
        int currentEnvironment = EnvironmentManager.CurrentEnvironmentIndex;

        // Quick exit when the current environment has never had a basic courier and no IVI courier
        // exists.
        if (!m_presentsLookup.ContainsKey(currentEnvironment) && m_iviPresents.Count == 0)
        {
            return false;
        }

        Vector3 tapPosition = transform.position;

        var camera = SingletonInstance<Cameras>.Instance.EnvironmentCamera;
        tappedScreenPosition = new Vector3(tappedScreenPosition.x, tappedScreenPosition.y, camera.nearClipPlane);
        var ray = camera.ScreenPointToRay(tappedScreenPosition);
        // The screen tap is projected onto the plane through the environment's present object; if
        // the ray misses, the manager's own position is used instead.
        var plane = new Plane(-EnvironmentManager.EnvironmentPresent.transform.forward, EnvironmentManager.EnvironmentPresent.transform.position);
        float distance;
        if (plane.Raycast(ray, out distance))
        {
            tapPosition = ray.GetPoint(distance);
        }

        // Make a list of couriers for the current environment
        var couriersInEnvironment = new List<BasePresent>(6);
        
        if (m_presentsLookup.ContainsKey(currentEnvironment))
        {
            couriersInEnvironment.AddRange(m_presentsLookup[currentEnvironment]);
        }

        // IVI couriers are added after basic ones, so basic couriers win when both overlap the
        // tap.
        for (int i = 0; i < m_iviPresents.Count; ++i)
        {
            if (m_iviPresents[i].EnvironmentIndex == currentEnvironment)
            {
                couriersInEnvironment.Add(m_iviPresents[i]);
            }
        }

        for (int i = 0; i < couriersInEnvironment.Count; ++i)
        {
            BasePresent present = couriersInEnvironment[i];

            // Hidden, already tapped and boundless couriers are skipped.
            if (!present.gameObject.activeInHierarchy)
            {
                continue;
            }

            if (present.Tapped)
            {
                continue;
            }

            if (present.CharacterBounds == null || present.CharacterBounds.enabled == false)
            {
                continue;
            }

            Bounds bounds = present.CharacterBounds.GetBounds();
            // Pinning z to the bounds' near face makes the test depend only on x and y.
            tapPosition.z = bounds.min.z;
            // The first courier containing the tap handles it and the search stops.
            if (bounds.Contains(tapPosition))
            {
                present.PresentTapped();
                if (OnCourierTapped != null)
                {
                    OnCourierTapped(present);
                }

                return true;
            }
        }

        return false;
    }

    private bool CanSpawnCouriersHere()
    {
        // Shares its rule with RefreshCourierVisiblity, so spawning and visibility agree on where
        // couriers may appear.
        return EnvironmentManager.IsInOwnDungeon && !ManagerCollection.Get<CharacterManager>().InPvPDefenseSetup;
    }

    public void AdvanceFreeChest()
    {
        if (ChestIsFree)
        {
            var t = GetCurrentTime();
            // The next free chest is midnight after the current day; a claim at 15:30 makes it
            // free again at 00:00 the following day.
            m_nextFreeChest = t.AddDays(1d).Date;
        }
    }

    public static DateTime GetCurrentTime()
    {
        var serverTime = DKCTime.GetCurrentServerTime();

        // Falls back to the device's UTC clock when server time is not trusted.
        if (!DKCTime.ShouldTrustServerTime())
        {
            serverTime = DKCTime.UtcNow;
        }
        return serverTime;
    }

    #endregion
}
