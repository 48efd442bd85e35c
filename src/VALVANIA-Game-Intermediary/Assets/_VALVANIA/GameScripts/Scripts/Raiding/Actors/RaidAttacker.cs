/*
 * Puts a Raider on screen during a raid. Initialise binds the raider, builds its visuals, attaches
 * a health UI and subscribes to the raider's events; OnDestroy detaches them. Each state change
 * picks an animation and, for some states, reparents the actor under the current floor's attacker
 * locator and places it between the floor's start and end locators. State updates re-place the
 * actor and end a special attack once the animator leaves that animation. The health bar shows
 * only mid-battle and only when the raider is visible in the current environment.
 */
using UnityEngine;

public sealed class RaidAttacker : RaidCharacter {
    public Raider Raider { get { return m_attacker; } }

    /// <summary>
    /// Guards OnStateChanged, because OnEnable can run before Initialise has set m_attacker.
    /// </summary>
    private bool m_isInitialised = false;
    Raider m_attacker;

    private RaiderUI m_ui;

    public void Initialise( Raider attacker, RaidingParty party ) {
        m_isInitialised = true;

        m_character = attacker;
        m_attacker = attacker;

        InitialiseVisualsFromDefinition( attacker.Definition.ID, SpawnFacingDirection.Left, CharacterType.Character );
        InitialiseCallbacks();

        // The health bar starts hidden; the OnHealthChanged call at the end of Initialise decides
        // whether to show it.
        m_ui = EnvironmentManager.RaiderUIManager.AttachUI( this );
        m_ui.Health.Hide();

        m_attacker.OnStateChanged += OnStateChanged;
        m_attacker.OnStateUpdated += OnStateUpdated;
        m_attacker.HealthChanged += OnHealthChanged;
        m_attacker.Attack += OnAttack;
        m_attacker.DealDamageTarget += OnDealDamage;
        m_attacker.OnSpawn += OnSpawn;

        // Runs each handler once, so the visuals match the raider's state and health at bind time
        // instead of waiting for the first event.
        OnStateChanged();
        OnStateUpdated();
        OnHealthChanged();

    }

    /// <summary>
    /// Hands the UI back to the raider UI manager and unsubscribes from the raider's state, health,
    /// attack and damage events.
    /// </summary>
    void OnDestroy() {
        EnvironmentManager.RaiderUIManager.DetachUI( m_ui, this );
        ClearCallbacks();

        m_attacker.OnStateChanged -= OnStateChanged;
        m_attacker.OnStateUpdated -= OnStateUpdated;
        m_attacker.HealthChanged -= OnHealthChanged;
        m_attacker.Attack -= OnAttack;
        m_attacker.DealDamageTarget -= OnDealDamage;
    }


    /// <summary>
    /// Re-enabling reapplies the current state's animation and placement. Before Initialise the
    /// guard makes this do nothing.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        OnStateChanged();
    }

    public override bool ShouldShow( int environmentIndex ) {
        // Depends on the numeric order of Raider.State: Victory and any value after it count as
        // hidden, whatever the environment.
        return environmentIndex == m_attacker.Environment.Index && (int)m_attacker.CurrentState < (int)global::Raider.State.Victory;
    }

    private void OnStateChanged() {
        if ( false == m_isInitialised ) {
            return;
        }

        // Leaving Stunned for any other state undoes the stun look before the new state's
        // animation is applied.
        if ( global::Raider.State.Stunned != m_attacker.CurrentState ) {
            m_visualComponents.Animator.RestoreAfterStun();
        }

        switch ( m_attacker.CurrentState ) {
            // A raider waiting to spawn is parented to the floor and placed at its start position,
            // with no animation change.
            case global::Raider.State.WaitingForSpawn:
                IFloor floorIn = GetCurrentFloor();
                transform.SetParent( floorIn.RaidLocators.AttackerLocator, false);
                transform.localScale = Vector3.one;
                Vector3 position1In = floorIn.RaidLocators.StartLocator.localPosition;
                Vector3 position2In = floorIn.RaidLocators.EndLocator.localPosition;
                transform.localPosition = DetermineStartPosition( position1In, position2In );
                break;
            case global::Raider.State.EnteringEnvironment:
                m_visualComponents.Animator.Walk();
                IFloor floorEnter = GetCurrentFloor();
                transform.SetParent( floorEnter.RaidLocators.AttackerLocator, false);
                transform.localScale = Vector3.one;
                UpdatePositionForCurrentState();
                break;
            case global::Raider.State.MovingThroughRoom:
                m_visualComponents.Animator.Walk();
                IFloor floorMove = GetCurrentFloor();
                transform.SetParent( floorMove.RaidLocators.AttackerLocator, false);
                transform.localScale = Vector3.one;
                UpdatePositionForCurrentState();
                break;
            case global::Raider.State.Stunned:
                m_visualComponents.Animator.Stun();
                UpdatePositionForCurrentState();
                break;
            case global::Raider.State.Attacking:
                m_visualComponents.Animator.Idle();
                break;
            case global::Raider.State.SpecialAttack:
                // The special animation plays only while the character is alive; OnStateUpdated
                // then ends the attack because that animation is not running.
                if ( m_character.IsAlive() ) {
                    m_visualComponents.Animator.Special();
                }
                break;
            case global::Raider.State.KnockBack:
                m_visualComponents.Animator.Walk();
                UpdatePositionForCurrentState();
                break;
            case global::Raider.State.ChangingRoom:
                m_visualComponents.Animator.Walk();
                break;
            case global::Raider.State.ReachedEnd:
                // A raider that reached the end stays in the scene but is made invisible.
                m_visualComponents.SetVisible( false );
                break;
            case global::Raider.State.Dead:
                m_visualComponents.Animator.Death();
                break;
            case global::Raider.State.Victory:
                m_visualComponents.Animator.Victory();
                IFloor floorVictory = GetCurrentFloor();
                transform.SetParent( floorVictory.RaidLocators.AttackerLocator, false);
                transform.localScale = Vector3.one;
                UpdatePositionForCurrentState();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs on each raider update. During SpecialAttack the raider is told the attack is complete
    /// once the animator is no longer in the "SpecialAttack" state.
    /// </summary>
    private void OnStateUpdated() {
        UpdatePositionForCurrentState();
        
        if ( global::Raider.State.SpecialAttack == m_attacker.CurrentState ) {
            if ( false == m_visualComponents.Animator.IsCurrentState("SpecialAttack" ) ) {
                m_attacker.OnSpecialAttackComplete();
            }
        }
    }

    /// <summary>
    /// Moves between the floor's start and end locators for the listed states. ChangingRoom snaps
    /// to the start position, and Stunned or any unlisted state leaves the position alone.
    /// </summary>
    private void UpdatePositionForCurrentState() {
        switch ( m_attacker.CurrentState ) {
            case global::Raider.State.EnteringEnvironment:
            case global::Raider.State.MovingThroughRoom:
            case global::Raider.State.Attacking:
            case global::Raider.State.KnockBack:
            case global::Raider.State.Dead:
                IFloor floorMove = GetCurrentFloor();
                Vector3 position1 = floorMove.RaidLocators.StartLocator.localPosition;
                Vector3 position2 = floorMove.RaidLocators.EndLocator.localPosition;
                MoveToWorldPositionBetween( position1, position2 );
                break;
            case global::Raider.State.Victory:
                IFloor floorVictory = GetCurrentFloor();
                Vector3 Victoryposition1 = floorVictory.RaidLocators.StartLocator.localPosition;
                float z = 0f;
                // If no ranged locator is found, z stays 0.
                Transform raiderLocator = floorVictory.RaidLocators.GetRaiderLocator(Range.Ranged, 1); //Grab an ranged grid cell z in order to align the monsters in a straight line
                if (raiderLocator != null) {
                    z = raiderLocator.localPosition.z;
                }
                Vector3 Victoryposition2 = floorVictory.RaidLocators.EndLocator.localPosition;
                Victoryposition2.z = z; //Force the monsters that are aligned in a straight line
                MoveToWorldPositionBetween( Victoryposition1, Victoryposition2 );
                break;
            case global::Raider.State.ChangingRoom:
                IFloor floorChange = GetCurrentFloor();
                Vector3 position1Change = floorChange.RaidLocators.StartLocator.localPosition;
                Vector3 position2Change = floorChange.RaidLocators.EndLocator.localPosition;
                transform.localPosition = DetermineStartPosition( position1Change, position2Change );
                break;
            default:
                break;
        }
    }
    
    private void OnAttack() {
        m_visualComponents.Animator.Attack();
        m_soundController.PlayAttackSound();
    }
    
    private void OnDealDamage() {
      // Unity's bool check on the controller fails when it is missing or destroyed, so the method
      // logs a warning instead of throwing.
      if ( m_soundController) {
        m_soundController.PlayHitSound();
      } else {
          DKCLog.Warning( "No SoundController found for " + name );
      }
    }

    protected override void OnHurt( DamageInfo damageInfo ) {
        base.OnHurt( damageInfo );
        
        // Damage numbers appear only while the raider would be shown in the environment currently
        // in view.
        if ( ShouldShow( EnvironmentManager.CurrentEnvironmentIndex ) ) {
            DisplayDamageNumbers( damageInfo );
        }
    }
    
    /// <summary>
    /// Shows the bar only when asked to and the health is strictly between 0 and 1. For example, a
    /// ratio of 0.4 shows it, while 1 (untouched) or 0 (dead) hides it.
    /// </summary>
    public void SetHealthShowStatus( bool hasIntentToShow ) {
        float healthRatio = m_attacker.HealthRatio;
        bool isInBattle = healthRatio > 0 && healthRatio < 1f;
        if ( hasIntentToShow && isInBattle ) {
            m_ui.Health.Show();
        } else {
            m_ui.Health.Hide();
        }
    }

    private void OnHealthChanged() {
        m_ui.Health.SetValue( m_attacker.HealthRatio );
        SetHealthShowStatus( ShouldShow( EnvironmentManager.CurrentEnvironmentIndex ) );
    }

    protected override void SetSortingOffset() {
        // The attack range, cast to int, becomes the draw-order override, so raiders of different
        // ranges layer by range.
        m_visualComponents.SpriteOffsetter.OrderOverride = (int)m_attacker.Definition.AttackRange;
    }

    public override string ToString() {
        // For example, party index 3 gives "ATK #3".
        return string.Format( "ATK #{0}", m_attacker.RaidPartyIndex );
    }
    
    public void OnSpawn() {
      m_soundController.PlayEnterSound();
    }
}
