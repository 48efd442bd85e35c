/*
 * Runs a timed currency bonus won on a wheel. RollNewMultiplierBonus picks a value: the forced one
 * if set, otherwise a random one in the configured range. ActivateMultiplerBonus makes that value
 * the active bonus and starts its timer. SetMultiplier then registers a timed Wheel multiplier
 * with CurrencyGeneratorManager, scaled by the global wheel multiplier. Update polls that
 * multiplier, and once it is done, ResetMultiplier falls back to the default of 1. Free spins are
 * counted here, and state is kept under the "SuperCharger" storage dictionary; PostLoadProfile
 * must run after LoadProfile so the saved bonus is registered again.
 */
using UnityEngine;
using System;
using Clicker.Core;

public class SuperChargerManager : MonoBehaviour, IProfileDelegate, IInitialised
{
    /// <summary>
    /// A value of 1 means no bonus, because every check for an active bonus tests for more than 1.
    /// </summary>
    private const int DEFAULT_MULTIPLIER = 1;

    /// <summary>
    /// Inclusive lower bound of the random roll; the upper bound below is also inclusive because
    /// the roll adds 1 to it.
    /// </summary>
    [SerializeField] private int m_minimumBonus = 2;
    public int MinimumBonus { get { return m_minimumBonus; } }

    [SerializeField] private int m_maximumBonus = 4;
    public int MaximumBonus { get { return m_maximumBonus; } }

    /// <summary>
    /// Length and start of the active bonus. At their initial values (0 seconds, MinValue),
    /// MultiplierTimeRemaining computes a negative number and clamps it to 0.
    /// </summary>
    private int m_activeTimeSeconds = 0;
    private DateTime m_startTimestamp = DateTime.MinValue;

    private CurrencyGeneratorMultiplier m_currentMultipler = null;
    /// <summary>
    /// The active bonus after the spell effect is applied. MultiplierBonus truncates it, so 3 × 1.5
    /// = 4.5 reads as 4.
    /// </summary>
    private double m_spellModifiedMultiplierBonus = 1;
    public int MultiplierBonus { get { return (int)m_spellModifiedMultiplierBonus; } }
    public int RawMultiplierBonus { get { return m_multiplierBonus; } }

    /// <summary>
    /// The bonus currently running; the rolled value below waits here only after
    /// ActivateMultiplerBonus copies it across.
    /// </summary>
    private int m_multiplierBonus = DEFAULT_MULTIPLIER;
    private int m_rolledMultiplerBonus = DEFAULT_MULTIPLIER;
    public int RolledMultiplierBonus { get { return m_rolledMultiplerBonus; } }

    public bool IsMultiplierBonusActive { get { return m_multiplierBonus > 1; } }
    public double MultiplierTimeRemaining
    { 
        get 
        {
            // Example: 600 active seconds started 150 seconds ago gives 450; after 700 seconds it
            // gives −100, which the clamp turns into 0. The clamp goes through float, so the
            // result has float precision.
            double totalTimeS = m_activeTimeSeconds - (DKCTime.UtcNow - m_startTimestamp).TotalSeconds;
            return Mathf.Clamp((float)totalTimeS, 0f, float.MaxValue);
        }
    }

    private int m_freeSpins = 0;

    private DateTime m_nextFreeSpinTime;
    private int m_gemCost;

    private OnlineServiceManager m_onlineManager;

    /// <summary>
    /// -1 means nothing is forced; any value of 0 or below is ignored by the next roll.
    /// </summary>
    int m_forcedMultiplier = -1;

    /// <summary>
    /// The delegates start as empty lambdas, so they can be invoked without a null check.
    /// </summary>
    public System.Action OnMultiplierChanged = () => { };
    public System.Action OnMultiplierRolled = () => { };
    public System.Action OnSpinComplete = () => { };
    public System.Action OnFreeSpinsChanged = () => { };
    /// <summary>
    /// Saved with the profile; CTAAnalyticGenerator reads it to label wheel completion events.
    /// </summary>
    private SuperChargerPopup.State m_previousState = SuperChargerPopup.State.NONE;
    public SuperChargerPopup.State PreviousState { get { return m_previousState; } set { m_previousState = value; } }

    /// <summary>
    /// Subscribes to investor status changes so the multiplier is rebuilt when they change;
    /// Shutdown removes the same handler.
    /// </summary>
    public void Initialise()
    {
        ManagerCollection.Get<InvestorManager>().StatusChanged += HandleInvestorStatusChanged;
    }

    public void Shutdown()
    {
        ManagerCollection.Get<InvestorManager>().StatusChanged -= HandleInvestorStatusChanged;
    }

    void Update()
    {
        // Expiry is checked only after the app has initialised and only while a multiplier is
        // registered, so ResetMultiplier runs once per finished bonus.
        if (App.HasInitialized && m_currentMultipler != null && m_currentMultipler.IsDone(DKCTime.UtcNowTimestamp))
        {
            ResetMultiplier();
        }
    }

    void ResetMultiplier()
    {
        if (m_currentMultipler != null)
        {
            m_currentMultipler = null;
            
            // The multiplier has already finished, so the finished Wheel entries are cleared by
            // type instead of being removed by reference.
            ManagerCollection.Get<CurrencyGeneratorManager>().ClearFinishedMultipliers(MultiplierTypes.Wheel);

            m_multiplierBonus = DEFAULT_MULTIPLIER;
            m_spellModifiedMultiplierBonus = DEFAULT_MULTIPLIER;
            m_rolledMultiplerBonus = DEFAULT_MULTIPLIER;

            OnMultiplierChanged();
            SingletonInstance<Profile>.Instance.QueueSave(this);

            // The wheel's CTA area flag is passed as true when no bonus runs and as false while
            // one does, matching SetMultiplier.
            ManagerCollection.Get<GameAreaManager>().CTAArea(GameAreas.IVIWheel, true);
            OnMultiplierChanged();
        }
    }

    /// <summary>
    /// The value is saved at once so it survives a restart; the next RollNewMultiplierBonus
    /// consumes it.
    /// </summary>
    public void ForceNextMultiplierValue(int value)
    {
        m_forcedMultiplier = value;

        SaveProfile();
    }

    public void RollNewMultiplierBonus()
    {
        // A roll uses up a free spin if one is held; with none held the count is left alone.
        if (m_freeSpins > 0)
        {
            m_freeSpins--;
            OnFreeSpinsChanged();
        }

        // The refresh comes after the decrement, so using the last free spin can award a new one
        // at once if the free-spin time has been reached.
        RefreshGemCost();

        if (m_forcedMultiplier > 0)
        {
            m_rolledMultiplerBonus = m_forcedMultiplier;
            // A forced value is used for one roll only.
            m_forcedMultiplier = -1;
        }
        else
        {
            // Random.Range with ints excludes its upper bound, so with a minimum of 2 and a
            // maximum of 4 the call is Range(2, 5) and yields 2, 3 or 4.
            m_rolledMultiplerBonus = UnityEngine.Random.Range(m_minimumBonus, m_maximumBonus + 1);
        }


        OnMultiplierRolled();
    }

    public void ActivateMultiplerBonus()
    {
        // The rolled value is reset to 1 after it is copied. Activating again without a new roll
        // sets the bonus to 1, which SetMultiplier treats as no bonus.
        m_multiplierBonus = m_rolledMultiplerBonus;
        m_rolledMultiplerBonus = DEFAULT_MULTIPLIER;

        m_startTimestamp = DKCTime.UtcNow;
        m_activeTimeSeconds = ManagerCollection.Get<MiscValuesManager>().TimerValues.IVIWheelSeconds;

        // A forced value above the maximum also counts here.
        if (m_multiplierBonus >= MaximumBonus)
        {
            ManagerCollection.Get<MissionManager>().Tracker.SuperChargerMaxGained();
        }

        SetMultiplier();

        SingletonInstance<Profile>.Instance.QueueSave(this);

        if (OnSpinComplete != null)
            OnSpinComplete();
    }

    void SetMultiplier()
    {
        // The old registration is removed first so this manager has at most one Wheel multiplier
        // registered. That lets load and investor changes call SetMultiplier again safely.
        if (m_currentMultipler != null)
        {
            ManagerCollection.Get<CurrencyGeneratorManager>().RemoveMultipler(m_currentMultipler);
            m_currentMultipler = null;
        }

        if (m_multiplierBonus > 1)
        {
            //CURRENCY MULTIPLIER
            double spellModifiedWheelMultiplier = ManagerCollection.Get<CharacterEffectManager>().GlobalWheelMultiplier();
            // Example: a bonus of 3 with a global wheel multiplier of 1.5 registers 4.5.
            m_spellModifiedMultiplierBonus = m_multiplierBonus * spellModifiedWheelMultiplier;
            // Passing the saved start time and duration means a reload resumes the same timer
            // rather than starting a fresh one.
            m_currentMultipler = ManagerCollection.Get<CurrencyGeneratorManager>().ValueMultipliers.AddTimed(MultiplierTypes.Wheel, MultiplierAppState.Any, m_spellModifiedMultiplierBonus, m_startTimestamp, m_activeTimeSeconds);
            WheelSpunCondition.s_wheelSpun = true;

            ManagerCollection.Get<GameAreaManager>().CTAArea(GameAreas.IVIWheel, false);
        }
        else
        {
            ManagerCollection.Get<GameAreaManager>().CTAArea(GameAreas.IVIWheel, true);
        }
        OnMultiplierChanged();
    }

    public void RefreshGemCost()
    {
        var timerValues = ManagerCollection.Get<MiscValuesManager>().TimerValues;
        // Starts from the configured cost; only the free-spin branch below can lower it to 0.
        m_gemCost = timerValues.IviWheelGemCost;

        var restrictions = ManagerCollection.Get<RestrictionsManager>().Restrictions;
        if (restrictions.ReplaceIVIWithPremiumCurrency) {
            DateTime utcNow = DKCTime.UtcNow;
            // The server time replaces the local clock only when it is trusted. A stored next time
            // more than one timer length ahead is pulled back: with a 60 minute timer, a time 300
            // minutes ahead becomes now plus 60.
            if (DKCTime.ShouldTrustServerTime()) {
                utcNow = DKCTime.GetCurrentServerTime();
                if ((m_nextFreeSpinTime - utcNow).TotalMinutes > timerValues.IviWheelFreeSpinTimerMins)
                {
                    m_nextFreeSpinTime = utcNow.AddMinutes(timerValues.IviWheelFreeSpinTimerMins);
                }
            }   

            // A free spin is awarded only when none is held and the next free-spin time has
            // passed; the timer then restarts from now.
            if (m_freeSpins <= 0 && utcNow >= m_nextFreeSpinTime)
            {
                m_gemCost = 0;
                m_nextFreeSpinTime = utcNow.AddMinutes(timerValues.IviWheelFreeSpinTimerMins);
                AwardFreeSpin();
            }
        }
    }

    /// <summary>
    /// Returns the value cached by the last RefreshGemCost, so callers need a refresh first for a
    /// current cost.
    /// </summary>
    public int GetGemCost()
    {
        return m_gemCost;
    }

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        // The dictionary is cleared and rewritten in one bulk operation. The free-spin count and
        // the rolled, not yet activated bonus are not among the keys written.
        var superChargerDict = MelriLor.Core.Storage.KeyValueStorage.GrabDictionary("SuperCharger");

        superChargerDict.BulkClear();

        superChargerDict.BulkSet("StartTimestamp", m_startTimestamp);
        superChargerDict.BulkSet("ActiveTimeSeconds", m_activeTimeSeconds);
        superChargerDict.BulkSet("Multiplier", m_multiplierBonus);
        superChargerDict.BulkSet("NextMultiplier", m_forcedMultiplier);

        superChargerDict.BulkSet("NextFreeSpinTime", m_nextFreeSpinTime);
        superChargerDict.BulkSet("PreviousSpinState", (int)m_previousState);
    
        superChargerDict.FinishBulk();
    }

    public void LoadProfile()
    {
        MelriLor.Core.Storage.DictionaryValue superChargerDict;

        // Without a saved dictionary, every field keeps its initial value.
        if (MelriLor.Core.Storage.KeyValueStorage.TryGetKeyValue<MelriLor.Core.Storage.DictionaryValue>("SuperCharger", out superChargerDict))
        {
            m_startTimestamp = superChargerDict.Get<DateTime>("StartTimestamp");
            m_activeTimeSeconds = superChargerDict.Get<int>("ActiveTimeSeconds");
            m_multiplierBonus = superChargerDict.Get<int>("Multiplier");
            // Missing keys fall back to no forced value, a next free-spin time of now and a state
            // of -1. The spell-modified bonus is not stored; SetMultiplier in PostLoadProfile
            // recomputes it.
            m_forcedMultiplier = superChargerDict.Get<int>("NextMultiplier", -1);
            m_nextFreeSpinTime = superChargerDict.Get<DateTime>("NextFreeSpinTime", DKCTime.UtcNow);
            m_previousState = (SuperChargerPopup.State)superChargerDict.Get<int>("PreviousSpinState", -1);
        }
    }

	public void PostLoadProfile()
	{
        SetMultiplier();
        RefreshGemCost();
    }

    /// <summary>
    /// The flag is not used; any status change rebuilds the multiplier so the global wheel
    /// multiplier is applied again.
    /// </summary>
    void HandleInvestorStatusChanged(bool active)
    {
        SetMultiplier();
    }

    public void AwardFreeSpin()
    {
        m_freeSpins++;
        OnFreeSpinsChanged();
    }

    public bool HasFreeSpin()
    {
        return m_freeSpins > 0;
    }

    /// <summary>
    /// Drops the bonus at once without touching the timer, the CTA area or the saved profile.
    /// </summary>
    public void DebugResetWheel()
    {
        if (m_currentMultipler != null)
        {
            ManagerCollection.Get<CurrencyGeneratorManager>().RemoveMultipler(m_currentMultipler);
            m_currentMultipler = null;
        }

        m_multiplierBonus = DEFAULT_MULTIPLIER;
        m_spellModifiedMultiplierBonus = DEFAULT_MULTIPLIER;
        m_rolledMultiplerBonus = DEFAULT_MULTIPLIER;

        OnMultiplierChanged();
    }

    /// <summary>
    /// Only acts while a bonus is registered; it restarts that bonus from now with the given
    /// length.
    /// </summary>
    public void DebugSetShorterWheelTimer(int seconds)
    {
        if (m_currentMultipler != null)
        {
            ManagerCollection.Get<CurrencyGeneratorManager>().RemoveMultipler(m_currentMultipler);
            m_currentMultipler = null;

            m_startTimestamp = DKCTime.UtcNow;
            m_activeTimeSeconds = seconds;

            SetMultiplier();
        }
    }
}
