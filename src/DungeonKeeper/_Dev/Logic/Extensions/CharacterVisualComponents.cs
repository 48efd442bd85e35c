using UnityEngine;

/// <summary>
/// The parts of a character's visual prefab the raid code drives: its animator, bounds and sprite sorting.
/// </summary>
public class CharacterVisualComponents : MonoBehaviour
{
    [SerializeField]
    protected CharacterAnimator m_animator;

    [SerializeField]
    protected CharacterBounds m_bounds;

    [SerializeField]
    protected SpriteOffsetter m_offsetter;

    public CharacterAnimator Animator
    {
        get { return m_animator; }
    }

    public CharacterBounds Bounds
    {
        get { return m_bounds; }
    }

    public SpriteOffsetter SpriteOffsetter
    {
        get { return m_offsetter; }
    }

    protected virtual void Awake()
    {
        if (m_animator == null)
        {
            m_animator = GetComponentInChildren<CharacterAnimator>();
        }
        if (m_bounds == null)
        {
            m_bounds = GetComponentInChildren<CharacterBounds>();
        }
        if (m_offsetter == null)
        {
            m_offsetter = GetComponentInChildren<SpriteOffsetter>();
        }
    }
}
