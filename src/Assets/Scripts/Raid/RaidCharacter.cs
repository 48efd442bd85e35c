using UnityEngine;

/// <summary>
/// The on-screen side of something taking part in a raid (a raider, defender, trap or projectile): makes its
/// visual, places it along a room's raid field, shows the damage it takes and plays its sounds.
/// </summary>
public abstract class RaidCharacter : MonoBehaviour
{
    public enum SpawnFacingDirection
    {
        Left,
        Right
    }

    public enum CharacterType
    {
        Character,
        Projectile,
        ProjectileImpact
    }

    // Where a character waiting to enter a room stands, in room units before its start
    private const float START_POSITION = -0.1f;

    // Plays no sound: used when the visual has no sound controller of its own
    private sealed class SilentSoundController : ACharacterSoundController
    {
    }

    protected ISpellTarget m_character;
    protected CharacterVisualComponents m_visualComponents;
    protected ACharacterSoundController m_soundController;

    private GameObject m_visualInstance;
    private bool m_hasTemplateVisual;
    private bool m_callbacksSet;

    public ISpellTarget Character
    {
        get { return m_character; }
    }

    public CharacterVisualComponents VisualComponents
    {
        get { return m_visualComponents; }
    }

    public ACharacterSoundController SoundController
    {
        get { return m_soundController; }
    }

    public virtual bool ShouldShow(int environmentIndex)
    {
        return m_character != null && m_character.EnvironmentIndex == environmentIndex;
    }

    protected virtual void OnEnable()
    {
        if (m_hasTemplateVisual && m_visualComponents != null)
        {
            SetSortingOffset();
        }
    }

    protected virtual void SetSortingOffset()
    {
    }

    protected virtual void OnHurt(DamageInfo damageInfo)
    {
        if (m_character != null && !m_character.IsAlive() && m_soundController != null)
        {
            m_soundController.PlayDeathSound();
        }
    }

    #region Visuals

    protected void InitialiseVisualsFromDefinition(string definitionId, SpawnFacingDirection facing, CharacterType type)
    {
        GameObject template = null;

        if (type == CharacterType.Character)
        {
            ICollectable collectable = m_character as ICollectable;
            CollectableVisualsManager visualsManager = ManagerCollection.Get<CollectableVisualsManager>();
            ACollectableVisualDefinition visualDefinition = (collectable != null && visualsManager != null) ? visualsManager.GetVisualsByCollectable(collectable) : null;
            if (visualDefinition != null)
            {
                template = visualDefinition.Template;
            }
        }

        if (template == null)
        {
            DKCLog.Debug("RaidCharacter: no {0} visual for {1}, using a plain one", type, definitionId);
        }

        CreateVisualFromTemplate(template, facing, type);
    }

    protected void CreateVisualFromTemplate(GameObject template, SpawnFacingDirection facing)
    {
        CreateVisualFromTemplate(template, facing, CharacterType.Character);
    }

    private void CreateVisualFromTemplate(GameObject template, SpawnFacingDirection facing, CharacterType type)
    {
        if (m_visualInstance != null)
        {
            m_visualInstance.transform.SetParent(null, false);
            Destroy(m_visualInstance);
            m_visualInstance = null;
        }

        m_visualComponents = null;
        m_hasTemplateVisual = false;

        if (template != null)
        {
            m_visualInstance = Instantiate(template);
            m_visualInstance.transform.SetParent(transform, false);
            m_visualInstance.transform.localPosition = Vector3.zero;

            Vector3 scale = m_visualInstance.transform.localScale;
            scale.x = Mathf.Abs(scale.x) * (facing == SpawnFacingDirection.Left ? -1.0f : 1.0f);
            m_visualInstance.transform.localScale = scale;

            m_visualComponents = m_visualInstance.GetComponentInChildren<CharacterVisualComponents>();
            m_hasTemplateVisual = m_visualComponents != null;
        }

        if (m_visualComponents == null)
        {
            m_visualComponents = CreatePlainVisual(type);
        }

        m_soundController = GetComponentInChildren<ACharacterSoundController>();
        if (m_soundController == null)
        {
            m_soundController = gameObject.AddComponent<SilentSoundController>();
            m_soundController.SoundsEnabled = false;
        }
        m_soundController.Initialize(this);

        if (m_hasTemplateVisual)
        {
            SetSortingOffset();
        }
    }

    // A visual with nothing to draw, on this object itself, so that its animator's events reach this component
    private CharacterVisualComponents CreatePlainVisual(CharacterType type)
    {
        CharacterVisualComponents visual = GetComponent<CharacterVisualComponents>();
        if (visual != null)
        {
            return visual;
        }

        if (GetComponent<CharacterAnimator>() == null)
        {
            gameObject.AddComponent<CharacterAnimator>();
        }
        if (GetComponent<CharacterBounds>() == null)
        {
            gameObject.AddComponent<CharacterBounds>();
        }

        if (type == CharacterType.Character)
        {
            return gameObject.AddComponent<CharacterVisualComponents>();
        }
        return gameObject.AddComponent<ProjectileVisualComponents>();
    }

    #endregion

    #region Character callbacks

    protected void InitialiseCallbacks()
    {
        if (m_character != null && !m_callbacksSet)
        {
            m_character.Hurt += OnHurt;
            m_callbacksSet = true;
        }
    }

    protected void ClearCallbacks()
    {
        if (m_character != null && m_callbacksSet)
        {
            m_character.Hurt -= OnHurt;
        }
        m_callbacksSet = false;
    }

    // Animation event: the attack's hit lands
    public void DealDamage()
    {
        IAnimatedUnit unit = m_character as IAnimatedUnit;
        if (unit != null)
        {
            unit.HandleAnimDealDamage();
        }
    }

    // Animation event: the death animation has finished
    public void Death()
    {
        IAnimatedUnit unit = m_character as IAnimatedUnit;
        if (unit != null)
        {
            unit.HandleAnimDeathComplete();
        }
    }

    #endregion

    #region Placement

    protected IFloor GetCurrentFloor()
    {
        return m_character != null ? EnvironmentManager.GetFloor(m_character.RoomIndex) : null;
    }

    protected Vector3 CalculatePosition(Vector3 start, Vector3 end, float roomPosition)
    {
        return start + (end - start) * roomPosition;
    }

    protected void MoveToWorldPositionBetween(Vector3 start, Vector3 end)
    {
        MoveToWorldPositionBetween(start, end, m_character != null ? m_character.RoomPosition : 0.0f);
    }

    protected void MoveToWorldPositionBetween(Vector3 start, Vector3 end, float roomPosition)
    {
        transform.localPosition = CalculatePosition(start, end, roomPosition);
    }

    // Just outside the start of the room: where a character waits to come in
    protected Vector3 DetermineStartPosition(Vector3 start, Vector3 end)
    {
        return CalculatePosition(start, end, START_POSITION);
    }

    #endregion

    protected void DisplayDamageNumbers(DamageInfo damageInfo)
    {
        DamageNumberUI.DamageNumbersManager numbers = ManagerCollection.Get<DamageNumberUI.DamageNumbersManager>();
        if (numbers == null)
        {
            return;
        }

        AFloor floor = GetCurrentFloor() as AFloor;
        Transform container = floor != null ? floor.DamageNumberContainer : transform.parent;
        numbers.ShowDamage(damageInfo, container, transform.position);
    }
}
