using System;
using MelriLor.Core;
using System.Linq;
using Clicker.Core;
using MelriLor.Core.Logging;
using UnityEngine;
using MelriLor.Core.Storage;

/// <summary>
/// Base class for courier presents.  Courier presents are constantly active.
/// </summary>
public abstract class BasePresent : MonoBehaviour
{
    public enum CourierState
    {
        Patrolling,
        Escaping,
        Gone
    }

    [SerializeField]
    protected Animator m_animator;
    [SerializeField]
    protected GameObject[] m_spriteObjects;
    [SerializeField]
    protected CharacterBounds m_characterBounds;
    [SerializeField]
    protected AudioProducer m_soundController;
    [SerializeField]
    protected Transform m_characterContainer;

    protected PresentDefinition m_definition;
    protected CourierState m_currentState;
    protected bool m_rewardGiven;
    protected bool m_tapped;

    [SerializeField]
    private Vector2 m_tappedEscapeSpeed = new Vector2(200f, 0f);
    [SerializeField]
    private Vector2 m_escapeSpeed = new Vector2(200f, 0f);
    [SerializeField]
    private Vector2 m_moveSpeed = new Vector2(100f, 0f);
    private Vector2 m_currentSpeed;

    private double m_lifeSpan;
    private double m_currentLifeTime;

    private bool m_isMovingLeft;
    private int m_environmentIndex;

    #region Getters

    public virtual bool IsFinished { get { return m_currentState == CourierState.Gone; } }

    public bool IsMovingLeft { get { return m_isMovingLeft; } }
    public PresentDefinition Definition { get { return m_definition; } }
    public CharacterBounds CharacterBounds { get { return m_characterBounds; } }
    /// <summary>
    /// The setter calls StateChanged so the speed always matches the new state; assigning
    /// m_currentState directly skips the speed update.
    /// </summary>
    public CourierState CurrentState { get { return m_currentState; } protected set { m_currentState = value; StateChanged(); } }
    public AudioProducer SoundController { get { return m_soundController; } }
    public int EnvironmentIndex { get { return m_environmentIndex; } }
    public bool RewardGiven { get { return m_rewardGiven; } }
    public bool Tapped { get { return m_tapped; } }
    #endregion

    public virtual void Initialize(PresentDefinition definition)
    {
        m_definition = definition;
    }

    //Resets the courier for use once its already been initialised
    public virtual void ResetPresent(double lifeSpan, int environmentIndex, bool startsOnLeft)
    {
        m_lifeSpan = lifeSpan;
        m_environmentIndex = environmentIndex;
        // Set through the property so the patrol speed is applied; the patrol speed does not
        // depend on m_tapped, so clearing it afterwards is harmless.
        CurrentState = CourierState.Patrolling;
        m_currentLifeTime = 0.0;
        m_rewardGiven = false;
        m_tapped = false;
        // Starting on the left means walking right, and the reverse.
        m_isMovingLeft = !startsOnLeft;

        // Must run after the direction is set, since the sprite facing is taken from
        // m_isMovingLeft.
        FlipSprite();
        m_soundController.StopAllSounds();
    }

    ///<summary>Resets the lifetime of the courier back to zero.</summary>
    public void ResetLifeTime()
    {
        m_currentLifeTime = 0f;
    }

    /// <summary>
    /// Tracks the patrolling and escaping of the courier.
    /// </summary>
    public virtual void UpdateTime(double deltaTime)
    {
        // Lifetime stops counting once it reaches the lifespan, and patrolling turns into escaping
        // on the next update, one frame after the limit is passed.
        if (m_currentLifeTime < m_lifeSpan)
        {
            m_currentLifeTime += deltaTime;
        }
        else if (CurrentState == CourierState.Patrolling)
        {
            CurrentState = CourierState.Escaping;
        }

        // Escaping runs in the same update as the switch above, so the escape speed applies at
        // once.
        if (CurrentState == CourierState.Escaping)
        {
            //Escaping
            Bounds parentBounds = EnvironmentManager.EnvironmentPresent.VisualBounds.GetBounds();
            Bounds localBounds = this.CharacterBounds.GetBounds();
            // The character's z range is stretched to the environment's z range so a depth
            // difference alone never counts as being off screen.
            localBounds.SetMinMax(new Vector3(localBounds.min.x, localBounds.min.y, parentBounds.min.z), new Vector3(localBounds.max.x, localBounds.max.y, parentBounds.max.z));

            // Finished only when the character is fully outside the environment bounds, not merely
            // partly off screen.
            if (!parentBounds.Intersects(localBounds) && !parentBounds.Contains(localBounds.min) && !parentBounds.Contains(localBounds.max))
            {
                // OnIsFinished runs before the state becomes Gone; the field is set directly so
                // StateChanged is not called for Gone, which has no speed.
                OnIsFinished();
                m_currentState = CourierState.Gone;
            }

            // Still moves during the update in which it finishes.
            MoveForward(deltaTime);

        }
        else if (CurrentState == CourierState.Patrolling)
        {
            //Patrolling
            if (IsMovingLeft)
            {
                // Past the left patrol point it turns around; the right side mirrors this, so the
                // courier walks back and forth between the two points.
                if (m_characterContainer.position.x < EnvironmentManager.EnvironmentPresent.LeftPatrolLocation.position.x)
                {
                    m_isMovingLeft = !m_isMovingLeft;
                    FlipSprite();
                }

            }
            else
            {
                if (m_characterContainer.position.x > EnvironmentManager.EnvironmentPresent.RightPatrolLocation.position.x)
                {
                    m_isMovingLeft = !m_isMovingLeft;
                    FlipSprite();
                }
            }

            MoveForward(deltaTime);
        }
    }

    /// <summary>
    /// Flips the x axis sprite depending on the state
    /// </summary>
    protected virtual void FlipSprite()
    {
        // Abs makes the facing depend only on direction, so repeated flips never cancel each other
        // out.
        Vector3 scale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);

        if (m_isMovingLeft)
        {
            scale.x *= -1;
        }

        transform.localScale = scale;
    }

    /// <summary>
    /// Hides the sprites and child meshes of the courier
    /// </summary>
    public virtual void HidePresent()
    {
        for (int i = 0; i < m_spriteObjects.Length; i++)
        {
            m_spriteObjects[i].Hide();
        }
        m_characterBounds.enabled = false;
        m_soundController.Mute();
    }

    /// <summary>
    /// Shows the sprites and child meshes of the courier
    /// </summary>
    public virtual void ShowPresent()
    {
        for (int i = 0; i < m_spriteObjects.Length; i++)
        {
            m_spriteObjects[i].Show();
        }
        // Bounds stay off after a tap, so showing the courier again does not make it tappable a
        // second time.
        m_characterBounds.enabled = !m_tapped;
        m_soundController.UnMute();
    }

    /// <summary>
    /// Toggles the sprites and and child meshes of the courier
    /// </summary>
    /// <param name="show">True shows the courier, false hides it</param>
    public void ToggleVisiblity(bool show)
    {
        if (show)
        {
            ShowPresent();
        }
        else
        {
            HidePresent();
        }
    }

    /// <summary>
    /// Move the courier based on its Current velocity
    /// </summary>
    /// <param name="deltaTime"></param>
    private void MoveForward(double deltaTime)
    {
        Vector2 movement = m_currentSpeed * (float)deltaTime;

        if (m_isMovingLeft)
        {
            // Only x follows the facing; y keeps its sign in both directions.
            movement.x *= -1;
        }

        transform.position += new Vector3(movement.x, movement.y, 0);
    }

    /// <summary>
    /// Called when the courier has left the screen
    /// </summary>
    public abstract void OnIsFinished();

    /// <summary>
    /// Sets the reward given flag on the courier, allowing click checking.
    /// </summary>
    public virtual void GiveReward()
    {
        m_rewardGiven = true;
    }

    /// <summary>
    /// Called when the state of the courier has been changed and sets the correct velocity for the new state
    /// </summary>
    public void StateChanged()
    {
        switch (CurrentState)
        {
            case CourierState.Patrolling:
                m_currentSpeed = m_moveSpeed;
                break;
            case CourierState.Escaping:
                // m_tapped is read here, so it must be set before the state changes to Escaping
                // for the tapped speed to apply.
                if (m_tapped)
                {
                    m_currentSpeed = m_tappedEscapeSpeed;
                }
                else
                {
                    m_currentSpeed = m_escapeSpeed;
                }
                break;
            // Gone is assigned to the field directly in the shown code, so it does not reach this
            // warning.
            default:
                DKCLog.Warning("Unknown state for CourierPresent '" + CurrentState + "'");
                break;
        }
    }

    /// <summary>
    /// Changes the state of the courier to escaping.
    /// </summary>
    public void StartEscaping()
    {
        CurrentState = CourierState.Escaping;
    }

    /// <summary>
    /// Called when the courier is tapped.
    /// </summary>
    public virtual void PresentTapped()
    {
        m_tapped = true;
        m_characterBounds.enabled = false;
    }
}
