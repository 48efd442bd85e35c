/*
 * Shows the defender and trap assigned to one room: either a portrait or a select button, a revive
 * timer with its cost, and a trap recharge timer with its cost. `Initialise` subscribes to
 * character and defense setup events and seeds the state from the current setup; `Unregister`
 * removes those subscriptions. `Refresh` redraws both halves. Each frame, `Update` rewrites the
 * timer text only when the seconds value changes. The revive and recharge panels stay hidden once
 * a raid has visited the room or while PvP defense setup is active.
 */
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649 // disables warning about [SerializeField] field never being initialised
public class RoomUIDefenderStatus : MonoBehaviour
{
    [Header("Revive")]
    [SerializeField]
    private GameObject m_reviveContainer = null;

    [SerializeField]
    private Text m_reviveTimeText = null;

    [SerializeField]
    private DKCButton m_reviveCostButton = null;

    [Header("Spell")]
    [SerializeField]
    private SpellButton m_spellButton = null;

    [Header("DefenderButton")]
    [SerializeField]
    private GameObject m_defenderSelectButtonContainer = null;
    [SerializeField]
    private GameObject m_defenderButtonPlusCTA = null;

    [Header("Portrait")]
    [SerializeField]
    private GameObject m_portraitContainer = null;
    [SerializeField]
    private UberButton m_openSelectionButton = null;
    [SerializeField]
    private Image m_portraitImage = null;
    [SerializeField]
    private LocaliseImage m_portraitImageLocalised = null;

    [Header("Restore Trap Charges")]
    [SerializeField]
    private GameObject m_trapChargesContainer = null;

    [SerializeField]
    private Text m_trapChargesRestoreTimeText = null;

    [SerializeField]
    private DKCButton m_trapChargesCostButton = null;

    private Defender m_currentDefender = null;
    private Trap m_currentTrap = null;
    private CurrencyGenerator m_generator = null;
    private bool m_hasBeenVisitedByRaid = false;

    /// <summary>
    /// Whether the recharge panel is shown. The next flag decides whether the panel may open by
    /// itself again when charges fall to the threshold. `TrapChargesChanges` re-arms it once the
    /// charges recover.
    /// </summary>
    private bool m_showTrapChargeRevive = false;
    private bool m_autoShowTrapChargeRevive = true;

    /// <summary>
    /// Caches the last values written to the UI. The -1 start forces the first write for any
    /// non-negative value.
    /// </summary>
    private int m_lastKnownReviveSeconds = -1;
    private int m_lastKnownReviveCost = -1;
    private int m_lastKnownTrapRestoreSeconds = -1;
    private int m_lastKnownTrapRestoreCost = -1;

    private bool m_isInteractablePortrait = true;

    /// <summary>
    /// Falls back to a `LocaliseImage` on the portrait image when none was assigned.
    /// </summary>
    private void Awake()
    {
        if(m_portraitImageLocalised == null && m_portraitImage != null)
        {
            m_portraitImageLocalised = m_portraitImage.GetComponent<LocaliseImage>();
        }
    }

    public void Initialise(CurrencyGenerator generator)
    {
        m_generator = generator;

        // Gives the select button a tutorial id such as "room_assign_4".
        m_openSelectionButton.gameObject.RequireComponent<TutorialVisualTarget>().SetTargetId("room_assign_" + generator.Index);

        ManagerCollection.Get<CharacterManager>().OnNewStatusChanged              += HandleNewDefender;
        ManagerCollection.Get<DefenseSetupManager>().OnDefenderAssigned           += OnDefenderChanged;
        ManagerCollection.Get<DefenseSetupManager>().OnTrapAssigned               += OnTrapChanged;

        // The room's defender and trap in the setup in play, as the profile loaded them
        DefenseSetup setup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
        // Passing this room's own indices means each call either takes the assigned item or clears
        // it to null.
        OnDefenderChanged(setup.GetAssignedCharacter(generator.List.Index, generator.Index), generator.List.Index, generator.Index);
        OnTrapChanged(setup.GetAssignedTrap(generator.List.Index, generator.Index), generator.List.Index, generator.Index);
    }

    public void Unregister()
    {
        ManagerCollection.Get<CharacterManager>().OnNewStatusChanged              -= HandleNewDefender;
        ManagerCollection.Get<DefenseSetupManager>().OnDefenderAssigned           -= OnDefenderChanged;
        ManagerCollection.Get<DefenseSetupManager>().OnTrapAssigned               -= OnTrapChanged;

        if (m_currentTrap != null)
        {
            m_currentTrap.ChargesChanged -= TrapChargesChanges;
        }
    }

    private void OnDestroy()
    {
        if (m_currentTrap != null)
        {
            m_currentTrap.ChargesChanged -= TrapChargesChanges;
        }
    }

    public void Update()
    {
        UpdateReviveStatus();
        UpdateTrapChargeStatus();
    }

    private void UpdateReviveStatus()
    {
        if (m_reviveContainer.activeSelf)
        {
            // The cost is recomputed only when the seconds change, so a cost change shows up on
            // the next tick of the timer.
            var timeSeconds = m_currentDefender.DetermineTimeToRevive();

            if (timeSeconds != m_lastKnownReviveSeconds)
            {
                m_lastKnownReviveSeconds = timeSeconds;
                m_reviveTimeText.text = TimeFormatter.TimeToString(timeSeconds);

                var cost = m_currentDefender.DetermineCostToReviveNow();
                if (cost != m_lastKnownReviveCost)
                {
                    m_lastKnownReviveCost = cost;
                    m_reviveCostButton.SetSpecifiedText(cost.ToString());
                }
            }
        }
    }

    private void UpdateTrapChargeStatus()
    {
        if (m_trapChargesContainer.activeSelf)
        {
            // Same pattern as the revive timer: the recharge price is re-read only when the
            // remaining seconds change.
            var timeSeconds = m_currentTrap.CalculateRemainingSecondsToFullyRecharge();

            if (timeSeconds != m_lastKnownTrapRestoreSeconds)
            {
                m_lastKnownTrapRestoreSeconds = timeSeconds;
                m_trapChargesRestoreTimeText.text = TimeFormatter.TimeToString(timeSeconds);

                var cost = m_currentTrap.CalculateTotalRechargePrice();
                if (cost != m_lastKnownTrapRestoreCost)
                {
                    m_lastKnownTrapRestoreCost = cost;
                    m_trapChargesCostButton.SetSpecifiedText(cost.ToString());
                }
            }
        }
    }

    public void SetHasBeenVisitedByRaidState(bool visited)
    {
        if (m_hasBeenVisitedByRaid != visited)
        {
            m_hasBeenVisitedByRaid = visited;
            Refresh();
        }
    }

    public void EnablePortraitSelect(bool state)
    {
        if(m_isInteractablePortrait != state)
        {
            m_openSelectionButton.interactable = state;
            m_isInteractablePortrait = state;
        }
    }

    /// <summary>
    /// Three cases. A defender active in this room is taken. An event for this room with a defender
    /// placed elsewhere, or none, clears the slot. An event for another room still refreshes an
    /// empty slot, so the plus hint follows defender availability.
    /// </summary>
    public void OnDefenderChanged(Defender defender, int environmentIndex, int roomIndex)
    {
        if (defender != null && defender.GetActiveEnvironmentIndex() == m_generator.List.Index && defender.GetActiveRoomIndex() == m_generator.Index)
        {
            m_currentDefender = defender;
            Refresh();
        }
        else if (environmentIndex == m_generator.List.Index && roomIndex == m_generator.Index)
        {
            m_currentDefender = null;
            Refresh();
        }
        else if(m_currentDefender == null)
        {
            Refresh();
        }
    }

    /// <summary>
    /// A trap is matched against the setup's assignment, not the event's indices. Moving the
    /// `ChargesChanged` subscription keeps only one trap being listened to.
    /// </summary>
    public void OnTrapChanged(Trap trap, int environmentIndex, int roomIndex)
    {
        var defenseSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
        if (trap != null && trap == defenseSetup.GetAssignedTrap(m_generator.List.Index, m_generator.Index))
        {
            if (m_currentTrap != null)
            {
                m_currentTrap.ChargesChanged -= TrapChargesChanges;
            }

            m_currentTrap = trap;
            m_currentTrap.ChargesChanged += TrapChargesChanges;

            Refresh();
        }
        else if (environmentIndex == m_generator.List.Index && roomIndex == m_generator.Index)
        {
            if (m_currentTrap != null)
            {
                m_currentTrap.ChargesChanged -= TrapChargesChanges;
            }

            m_currentTrap = null;
            Refresh();
        }
        else if (m_currentTrap == null)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Once the panel has opened by itself, charges climbing back to the threshold close it and
    /// re-arm the auto-open. For example, `MaxCharges` 10 with scale 0.3 gives a threshold of 3.
    /// </summary>
    public void TrapChargesChanges()
    {
        var showReviveThreshold = m_currentTrap.MaxCharges * m_currentTrap.Definition.RechargeShowUIScale;
        if (m_currentTrap.Charges >= showReviveThreshold && !m_autoShowTrapChargeRevive)
        {
            m_showTrapChargeRevive = false;
            m_autoShowTrapChargeRevive = true;
            RefreshTraps();
        }
    }

    public void HandleNewDefender()
    {
        Refresh();
    }

    public void Refresh()
    {
        RefreshDefenders();
        RefreshTraps();
    }

    /// <summary>
    /// An empty slot shows the select button, with the plus hint if an owned, unassigned defender
    /// exists. Otherwise the portrait is shown, and the revive panel appears only at zero health.
    /// </summary>
    public void RefreshDefenders()
    {
        if (m_currentDefender == null)
        {
            m_spellButton.SetDefender(null);

            m_portraitContainer.SetActive(false);
            m_defenderSelectButtonContainer.gameObject.SetActive(true);
            m_reviveContainer.SetActive(false);
            m_defenderButtonPlusCTA.SetActive(HasAvailableDefender());
        }
        else
        {
            var characterManager = ManagerCollection.Get<CharacterManager>();

            m_spellButton.SetDefender(m_currentDefender);

            m_defenderSelectButtonContainer.gameObject.SetActive(false);
            m_portraitContainer.SetActive(true);

            var visuals = characterManager.FindVisualsFromDefinition(m_currentDefender.Definition);
            if (visuals != null)
            {
                CollectablePopulator.SetPortraitImage(visuals.RoundPortraitSprite, visuals.RoundPortraitSpriteKey, m_portraitImage, m_portraitImageLocalised);
            }

            if (!m_hasBeenVisitedByRaid && characterManager.InPvPDefenseSetup == false)
            {
                m_reviveContainer.SetActive(m_currentDefender.Health == 0);
            }
            else
            {
                m_reviveContainer.Hide();
            }
        }
    }

    /// <summary>
    /// With `MaxCharges` 10 and scale 0.3, charges at 3 or below open the panel once and use up the
    /// auto-open. A manual toggle can keep it open below full, and full charges always hide it.
    /// </summary>
    public void RefreshTraps()
    {
        if (m_currentTrap == null)
        {
            m_trapChargesContainer.SetActive(false);
        }
        else
        {
            var characterManager = ManagerCollection.Get<CharacterManager>();

            if (!m_hasBeenVisitedByRaid && characterManager.InPvPDefenseSetup == false)
            {
                bool shouldShowContainer = false;

                if(m_currentTrap.Charges < m_currentTrap.MaxCharges)
                {
                    var showReviveThreshold = m_currentTrap.MaxCharges * m_currentTrap.Definition.RechargeShowUIScale;
                    if (m_showTrapChargeRevive)
                    {
                        shouldShowContainer = true;
                    }
                    else if (m_currentTrap.Charges <= showReviveThreshold && m_autoShowTrapChargeRevive)
                    {
                        shouldShowContainer = true;
                        m_showTrapChargeRevive = true;
                        m_autoShowTrapChargeRevive = false;
                    }
                }

                m_trapChargesContainer.SetActive(shouldShowContainer);
            }
            else
            {
                m_trapChargesContainer.Hide();
            }
        }
    }

    /// <summary>
    /// Stops at the first owned defender that is not shown as assigned.
    /// </summary>
    public bool HasAvailableDefender()
    {
        var hasAvailableDefenders = false;
        for (int i = 0; i < ManagerCollection.Get<CharacterManager>().Defenders.Count; i++)
        {
            if (ManagerCollection.Get<CharacterManager>().Defenders[i].IsOwned && !ManagerCollection.Get<CharacterManager>().Defenders[i].ShouldBeShownAsAssigned())
            {
                hasAvailableDefenders = true;
                return hasAvailableDefenders;
            }
        }
        return hasAvailableDefenders;
    }

    /// <summary>
    /// Revives in the current environment at this room's index, with "Room" passed as the third
    /// argument.
    /// </summary>
    public void _PurchaseRevive()
    {
        CharacterManager characterManager = ManagerCollection.Get<CharacterManager>();
        characterManager.ReviveDefender(EnvironmentManager.CurrentEnvironmentIndex, m_generator.Index, "Room");
    }

    public void _PurchaseTrapRecharge()
    {
        ManagerCollection.Get<TrapManager>().RechargeTrap(m_currentTrap, "Room");
    }

    /// <summary>
    /// The toggle only affects the trap panel, but `Refresh` redraws both halves.
    /// </summary>
    public void ToggleTrapChargeUI()
    {
        m_showTrapChargeRevive = !m_showTrapChargeRevive;
        Refresh();
    }
}
#pragma warning restore 0649 // restores warning about [SerializeField] field never being initialised
