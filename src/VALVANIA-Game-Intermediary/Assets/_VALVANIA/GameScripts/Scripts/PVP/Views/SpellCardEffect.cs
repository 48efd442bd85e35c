using UnityEngine;

/// <summary>
/// The effect of a spell card taken on a PvP raid: casts the card's spell when the player triggers it, and plays its animation.
/// </summary>
public class SpellCardEffect : MonoBehaviour
{
    private const string TRIGGER = "Trigger";

    [SerializeField]
    private Animator m_animator;

    private SpellCard m_spellCard;

    public SpellCardDefinition Definition
    {
        get { return m_spellCard != null ? m_spellCard.Definition : null; }
    }

    public void Initialize(SpellCard spellCard)
    {
        m_spellCard = spellCard;
    }

    public void TriggerEffect()
    {
        if (m_spellCard == null)
        {
            return;
        }

        m_spellCard.Cast();
        if (m_animator != null)
        {
            m_animator.SetTrigger(TRIGGER);
        }
    }
}
