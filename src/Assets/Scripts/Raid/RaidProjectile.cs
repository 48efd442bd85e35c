/*
 * Shows a single raid projectile or its impact effect, driven by a Projectile model. Initialise or
 * InitialiseImpact places the object, loads visuals from the attacker's character definition,
 * converts the start x position into a logical room position and subscribes to the model's state
 * events, which OnDestroy removes. A state change reparents the object during flight, and on
 * Impact hides it and raises RaidManager's impact event at a computed floor position. A state
 * update repositions it where needed and calls Continue on the model for Launch, Impact and Death.
 */
using System;
using UnityEngine;

public sealed class RaidProjectile : RaidCharacter, IAnimationStateCompleteListener
{
    Projectile m_projectile = null;
    /// <summary>
    /// Floor found at initialisation; its locators give the reference points for every later
    /// position conversion.
    /// </summary>
    IFloor m_floor = null;
    ProjectileVisualComponents m_visuals;

    public Projectile Projectile
    {
        get
        {
            return m_projectile;
        }
    }

    /// <summary>
    /// The position is set before GetCurrentFloor and before the room position is read from it. The
    /// two handlers are then run once by hand so the visual matches the model's state at once.
    /// </summary>
    public void Initialise(Projectile projectile, Vector3 startPosition)
    {
        m_character = projectile;
        m_projectile = projectile;

        // Set the starting position
        transform.localPosition = startPosition;

        m_floor = GetCurrentFloor();

        CharacterDefinition definition = ManagerCollection.Get<CharacterManager>().CharacterDatabase.GetDefinitionByStringId(projectile.Attacker.Definition.ID);

        // Defender shots face left, and any other attacker's shots face right.
        SpawnFacingDirection facingDirection = (projectile.Attacker is Defender) ? SpawnFacingDirection.Left : SpawnFacingDirection.Right;
        InitialiseVisualsFromDefinition(definition.ID, facingDirection, CharacterType.Projectile);

        m_visuals = VisualComponents as ProjectileVisualComponents;
        if (m_visuals != null)
        {
            // Unless the visuals allow melee play, the projectile is hidden when its target is in
            // the melee band; for a raider target, only once that raider has reached its attack
            // slot.
            if (!m_visuals.PlayInMeleeRange)
            {
                if (projectile.Target is Raider)
                {
                    if (projectile.Target.GetCurrentAttackRangeBand() == Range.Melee && ((Raider)projectile.Target).HasReachedAttackSlot == true)
                    {
                        gameObject.SetActive(false);
                    }
                }
                else if (projectile.Target.GetCurrentAttackRangeBand() == Range.Melee)
                {
                    gameObject.SetActive(false);
                }
            }

            // Wind-up is requested only for a still-visible projectile, so a shot hidden above
            // skips the wind-up.
            bool doesWindUp = gameObject.activeInHierarchy && m_visuals.HasWindUpAnimation;
            m_projectile.SetWindUp(doesWindUp);
        
            // If we should destroy on hit, make sure we continue from wind up when destroyed.
            bool destroyOnHit = m_visuals.PlayType == ProjectileVisualComponents.PlayAnimType.DestroyOnHit;
            m_projectile.SetDestroyOnHit(destroyOnHit);

            float projectileSignedSize = EnvironmentManager.EnvironmentRaidManager.RaidLocators.GetLogicalSize(m_visuals.Bounds.GetWidth());

            // assume the size is left to right - so the distance is independent of the locator direction
            m_projectile.SetSize(Mathf.Abs(projectileSignedSize));
        }
        
        

        // Calculate our room position
        float roomPosition = m_floor.RaidLocators.GetLogicalPosition(startPosition.x, false);
        // Uses false for the friendly flag, whereas InitialiseImpact passes whether the attacker
        // is a raider.
        projectile.SetRoomPosition(roomPosition);

        m_projectile.OnStateChanged += OnStateChanged;
        m_projectile.OnStateUpdated += OnStateUpdated;

        OnStateChanged();
        OnStateUpdated();
    }

    /// <summary>
    /// Same setup for the impact effect, without the hiding, wind-up, destroy-on-hit and size
    /// settings.
    /// </summary>
    public void InitialiseImpact(Projectile projectile, Vector3 startPosition)
    {
        m_character = projectile;
        m_projectile = projectile;

        // Set the starting position
        transform.localPosition = startPosition;

        m_floor = GetCurrentFloor();

        CharacterDefinition definition = ManagerCollection.Get<CharacterManager>().CharacterDatabase.GetDefinitionByStringId(projectile.Attacker.Definition.ID);

        SpawnFacingDirection facingDirection = (projectile.Attacker is Defender) ? SpawnFacingDirection.Left : SpawnFacingDirection.Right;
        InitialiseVisualsFromDefinition(definition.ID, facingDirection, CharacterType.ProjectileImpact);

        bool isFriendly = projectile.Attacker is Raider;
        float roomPosition = m_floor.RaidLocators.GetLogicalPosition(startPosition.x, isFriendly);
        projectile.SetRoomPosition(roomPosition);

        m_projectile.OnStateChanged += OnStateChanged;
        m_projectile.OnStateUpdated += OnStateUpdated;

        OnStateChanged();
        OnStateUpdated();
    }

    /// <summary>
    /// Re-applies the current state when the object is re-enabled, so a projectile that was hidden
    /// and shown again is reparented and repositioned.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (m_projectile != null)
        {
            OnStateChanged();
        }
    }

    /// <summary>
    /// Detaches from the model so it no longer calls into a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        if (m_projectile != null)
        {
            m_projectile.OnStateChanged -= OnStateChanged;
            m_projectile.OnStateUpdated -= OnStateUpdated;
        }
    }

    public override bool ShouldShow(int environmentIndex)
    {
        return environmentIndex == m_projectile.EnvironmentIndex;
    }

    /// <summary>
    /// On Impact the projectile hides itself and asks RaidManager to spawn the impact. The hit
    /// sound plays only when projectile visuals were found.
    /// </summary>
    void OnStateChanged()
    {
        switch (m_projectile.CurrentState)
        {
            case Projectile.State.Launch:
            case Projectile.State.InFlight:
                {
                    // Just set the parent back to the Locator in case we disappear and reappear
                    // We can do this as WALK/ATTACK state updates and controls the position,
                    // but we don't won't a disappear
                    transform.SetParent(m_floor.RaidLocators.AttackerLocator, false);
                    // Reset after reparenting so the projectile keeps unit scale under the
                    // locator.
                    transform.localScale = Vector3.one;
                    UpdatePositionForCurrentState();
                    break;
                }
            case Projectile.State.Impact:
                {
                    gameObject.SetActive(false);
                    SpawnImpact();
                    UpdatePositionForCurrentState();
                    if( m_visuals != null )
                        SoundController.PlaySoundAtPoint(CollectionAudioKey.Hit, m_projectile.Attacker, transform.position);
                    break;
                }
        }
    }

    /// <summary>
    /// Position comes first, then Launch, Impact and Death are handed back to the model through
    /// Continue; in any other state, InFlight included, nothing more happens here.
    /// </summary>
    void OnStateUpdated()
    {
        UpdatePositionForCurrentState();

        switch (m_projectile.CurrentState)
        {
            case Projectile.State.Launch:
                {
                    m_projectile.Continue(Projectile.State.Launch);
                }
                break;
            case Projectile.State.Impact:
                {
                    m_projectile.Continue(Projectile.State.Impact);
                }
                break;
            case Projectile.State.Death:
                {
                    m_projectile.Continue(Projectile.State.Death);
                }
                break;
        }
    }

    /// <summary>
    /// Only Death is placed here. Unless the visuals are static, the object moves to RoomPosition
    /// between the floor's start and end locators, keeping its own y and z.
    /// </summary>
    void UpdatePositionForCurrentState()
    {
        switch (m_projectile.CurrentState)
        {
            case global::Projectile.State.Death:
                {
                    if (m_visuals == null || m_visuals.MoveType != ProjectileVisualComponents.MovementType.Static)
                    {
                        // Get start and end
                        Vector3 start = m_floor.RaidLocators.StartLocator.localPosition;
                        Vector3 end = m_floor.RaidLocators.EndLocator.localPosition;

                        // Figure out where the projectile should be visually
                        start.y = transform.localPosition.y;
                        end.y = start.y;

                        start.z = transform.localPosition.z;
                        end.z = start.z;

                        MoveToWorldPositionBetween(start, end, m_projectile.RoomPosition);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// The impact sits on the floor line at y 0, at the projectile's depth, and is placed by
    /// RoomPosition between the start and end locators.
    /// </summary>
    void SpawnImpact()
    {
        // Get start and end
        Vector3 start = m_floor.RaidLocators.StartLocator.localPosition;
        Vector3 end = m_floor.RaidLocators.EndLocator.localPosition;

        // Figure out where the impact should be position-wise
        start.y = 0;
        end.y = 0;

        start.z = transform.localPosition.z;
        end.z = start.z;

        Vector3 worldPosition = CalculatePosition(start, end, m_projectile.RoomPosition);

        RaidManager manager = ManagerCollection.Get<RaidManager>();
        manager.OnProjectileImpactAdded(Projectile, worldPosition);
    }

    /// <summary>
    /// Projectiles keep their sorting order unchanged.
    /// </summary>
    protected override void SetSortingOffset()
    {
        // no operation
    }

    public override string ToString()
    {
        return string.Format("PROJECTILE #{0}", m_projectile.ProjectileIndex);
    }

    #region IAnimationStateCompleteListener
    /// <summary>
    /// Notifies the model first. For visuals that hide in mid range, the projectile is hidden when
    /// the slot band is at or below Midrange in the Range enum's numeric order: the target's band
    /// if the target is a raider, otherwise the attacker's, cast to Raider.
    /// </summary>
    public void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_projectile.OnAnimationComplete();


        if (m_visuals != null && m_visuals.HideInMidRange)
        {
            if ((int)(m_projectile.Target is Raider ? ((Raider)m_projectile.Target).SlotRangeBand : ((Raider)m_projectile.Attacker).SlotRangeBand) <= (int)Range.Midrange)
                gameObject.SetActive(false);
        }
    }
    #endregion
}
