/*
 * Shows a trap during a raid from the raider's side. Initialise parents a visual under the room's
 * trap locator, attaches a health UI, and subscribes to the trap's charge, recharge,
 * special-attack and assignment events and to the RaidManager's raid events. Those handlers keep
 * the health bar and the animator's idle or exhausted pose in step with the trap. Whether health
 * shows depends on the defense setup type captured in Initialise, the trap's environment and
 * whether a raid is running. OnDestroy detaches the UI and removes the subscriptions.
 */
using UnityEngine;

// This class used solely for Raider, do not use its funcitonality in Defender, 
// otherwise you risk breaking the Character.
public sealed class RaidTrap : RaidCharacter
{
    private Raid m_currentRaid;
    private RoomUI m_room;
    private TrapUI m_ui;
    private Trap m_trap;
    private bool m_attacking;
    private RaidManager m_raidManager;
    private DefenseSetupType m_defenseSetupType;

    public Trap Trap { get { return m_trap; } }
    
    // room is passed because not going to come from a trap asset reference
    public void Initialise(Trap trap, RoomUI room)
    {
        // Cancelling invokes and removing earlier subscriptions first lets the same object be
        // initialised again without handlers firing twice for one event.
        CancelInvoke();

        ClearTrapCallbacks();
        ClearCallbacks();

        transform.SetParent(room.RaidLocators.TrapLocator, false);
        transform.SetAsFirstSibling();
        transform.localPosition = Vector3.zero;

        m_character = trap;

        m_trap = trap;
        m_room = room;

        CreateVisualFromTemplate(trap.Visuals.Template, RaidCharacter.SpawnFacingDirection.Right);
        InitialiseCallbacks();
        m_ui = EnvironmentManager.RaiderUIManager.AttachUI(this);
        // The bar starts hidden; the HandleChargesChanged call at the end of Initialise sets its
        // real charges and state.
        m_ui.Health.SetState(TrapHealthUI.State.Hidden);

        m_trap.ChargesChanged += HandleChargesChanged;
        m_trap.RechargeProgress += HandleRechargeProgress;
        m_trap.SpecialAttack += HandleSpecialAttack;
        m_trap.AssignedStateChanged += AssignedStateChanged;

        // Captured once here; ShouldShow compares it with the current setup type, so the health
        // bar hides once the setup type changes.
        m_defenseSetupType = ManagerCollection.Get<DefenseSetupManager>().SetupType;

        // In OwnPvPDefense the exhausted pose is never used, even while the trap is cooling down.
        if (m_trap.IsCoolingDown() && m_defenseSetupType != DefenseSetupType.OwnPvPDefense)
        {
            m_visualComponents.Animator.Exhaust();
        }
        else
        {
            m_visualComponents.Animator.Idle();
        }

        m_raidManager = ManagerCollection.Get<RaidManager>();
        m_raidManager.OnRaidStarted += RaidStarted;
        m_raidManager.OnRaidEnded += RaidEnded;
        m_raidManager.OnRaidStatusUpdated += RaidStatusUpdated;

        var position = m_room.RaidLocators.GetLogicalPosition(room.RaidLocators.TrapLocator.localPosition, false);
        m_trap.RoomPosition = position;

        HandleChargesChanged();
    }

    /// <summary>
    /// Adds the status-update handler when the trap becomes assigned and removes it when the trap
    /// is unassigned.
    /// </summary>
    private void AssignedStateChanged()
    {
        if (m_trap.IsAssigned())
        {
            m_raidManager.OnRaidStatusUpdated += RaidStatusUpdated;
        }
        else
        {
            m_raidManager.OnRaidStatusUpdated -= RaidStatusUpdated;
        }
    }

    private void RaidStarted(Raid raid)
    {
        m_currentRaid = raid;
    }

    private void RaidEnded(Raid raid)
    {
        // Only the raid recorded by RaidStarted clears m_currentRaid; ending any other raid leaves
        // it unchanged.
        if (raid == m_currentRaid)
        {
            m_currentRaid = null;
            SetHealthShowStatus(ShouldShow(EnvironmentManager.CurrentEnvironmentIndex));
        }
    }

    private void RaidStatusUpdated(Raid raid)
    {
        if (raid == m_currentRaid)
        {
            SetHealthShowStatus(ShouldShow(EnvironmentManager.CurrentEnvironmentIndex));
        }
    }

    private void OnDestroy()
    {
        EnvironmentManager.RaiderUIManager.DetachUI(m_ui, this);
        ClearCallbacks();
        ClearTrapCallbacks();
    }

    /// <summary>
    /// The null checks cover the first Initialise, when neither the trap nor the raid manager has
    /// been set yet.
    /// </summary>
    private void ClearTrapCallbacks()
    {
        if (m_trap != null)
        {
            m_trap.ChargesChanged -= HandleChargesChanged;
            m_trap.RechargeProgress -= HandleRechargeProgress;
            m_trap.SpecialAttack -= HandleSpecialAttack;
            m_trap.AssignedStateChanged -= AssignedStateChanged;
        }

        if (m_raidManager != null)
        {
            m_raidManager.OnRaidStarted -= RaidStarted;
            m_raidManager.OnRaidEnded -= RaidEnded;
            m_raidManager.OnRaidStatusUpdated -= RaidStatusUpdated;
        }
    }

    public override bool ShouldShow(int environmentIndex)
    {
        return m_defenseSetupType == ManagerCollection.Get<DefenseSetupManager>().SetupType
                && environmentIndex == m_trap.EnvironmentIndex;
    }

    public void SetHealthShowStatus(bool hasIntentToShow)
    {
        var defenseSetupType = ManagerCollection.Get<DefenseSetupManager>().SetupType;
        // The bar is shown only outside OwnPvPDefense, when the caller wants it and the trap has
        // any charges at all, so MaxCharges 0 keeps it hidden; during a raid a busy trap shows as
        // Disabled instead of Normal.
        if (defenseSetupType != DefenseSetupType.OwnPvPDefense && hasIntentToShow && m_trap.MaxCharges > 0)
        {
            if (m_currentRaid != null && m_trap.IsBusy())
            {
                m_ui.Health.SetState(TrapHealthUI.State.Disabled);
            }
            else
            {
                m_ui.Health.SetState(TrapHealthUI.State.Normal);
            }
        }
        else
        {
            m_ui.Health.SetState(TrapHealthUI.State.Hidden);
        }
    }

    private void HandleChargesChanged()
    {
        // The room's defender UI is refreshed only while the trap's environment is the one being
        // shown.
        if (m_room != null && EnvironmentManager.CurrentEnvironmentIndex == m_trap.EnvironmentIndex)
        {
            m_room.PurchasedState.DefenderUI.Refresh();
        }

        m_ui.Health.SetCharges(m_trap.Charges, m_trap.MaxCharges);

        SetHealthShowStatus(ShouldShow(EnvironmentManager.CurrentEnvironmentIndex));

        var defenseSetupType = ManagerCollection.Get<DefenseSetupManager>().SetupType;
        if (m_trap.IsCoolingDown() && defenseSetupType != DefenseSetupType.OwnPvPDefense)
        {
            m_visualComponents.Animator.Exhaust();
        }
        else
        {
            m_visualComponents.Animator.Idle();
        }
    }

    private void HandleRechargeProgress()
    {
        m_ui.Health.SetRechargeCooldown(m_trap.CalculateRechargeAmount());
    }

    private void OnAttack()
    {
        // m_attacking stays true from here until OnDealDamage or a stun, and while it is set
        // HandleSpecialAttack does not retrigger the animation.
        m_attacking = true;
        m_visualComponents.Animator.Idle();
        m_visualComponents.Animator.Trigger();

        if (m_soundController != null)
        {
            m_soundController.PlayAttackSound();
        }
        else
        {
            DKCLog.Warning("RaidTrap does not have a SoundController " + name);
        }
    }

    private void OnDealDamage()
    {
        m_attacking = false;
        if (m_soundController)
        {
            m_soundController.PlayHitSound();
        }
        else
        {
            DKCLog.Warning("No SoundController found for " + name);
        }
    }

    private void HandleSpecialAttack()
    {
        if (!m_attacking)
        {
            m_visualComponents.Animator.Trigger();

            if (m_soundController != null)
            {
                m_soundController.PlayAttackSound();
            }
            else
            {
                DKCLog.Warning("RaidTrap does not have a SoundController " + name);
            }
        }
    }

    private void HandleStunned()
    {
        m_attacking = false;
        m_visualComponents.Animator.Stun();
    }

    private void HandleUnStunned()
    {
        m_attacking = false;

        // After a stun the idle pose is restored only if the character is still alive.
        m_visualComponents.Animator.RestoreAfterStun();
        if (m_character.IsAlive())
        {
            m_visualComponents.Animator.Idle();
        }
    }

    public override string ToString()
    {
        return string.Empty;
    }

    protected override void SetSortingOffset()
    {
        if (m_visualComponents.SpriteOffsetter != null)
        {
            // The fixed order override of 3 applies only when the visual has a sprite offsetter.
            m_visualComponents.SpriteOffsetter.OrderOverride = 3;
        }
    }

    protected override void OnHurt(DamageInfo damageInfo)
    {
        base.OnHurt(damageInfo);
        // Damage numbers appear only while ShouldShow holds for the environment on screen.
        if (ShouldShow(EnvironmentManager.CurrentEnvironmentIndex))
        {
            DisplayDamageNumbers(damageInfo);
        }
    }

    private void HandleEnterVictory()
    {
        m_visualComponents.Animator.Victory();
    }

    private void HandleExitVictory()
    {
        m_visualComponents.Animator.Idle();
    }
}
