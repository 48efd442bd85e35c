using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The room's button for the assigned monster's spell: shown when the spell is one the player casts, and casts it when tapped.
/// </summary>
public class SpellButton : MonoBehaviour
{
    [SerializeField]
    private GameObject m_buttonContainer = null;

    [SerializeField]
    private GameObject m_activeEffect = null;

    private Defender m_defender = null;

    public void SetDefender(Defender defender)
    {
        m_defender = defender;

        if (m_buttonContainer != null)
        {
            m_buttonContainer.SetActive(IsCastable());
        }
        Refresh();
    }

    private void Update()
    {
        Refresh();
    }

    //Called By Button
    public void OnSpellButtonPressed()
    {
        if (IsCastable() && m_defender.IsAlive())
        {
            m_defender.ActiveSpell.PlayerCast();
            Refresh();
        }
    }

    private bool IsCastable()
    {
        return m_defender != null
            && m_defender.ActiveSpell != null
            && m_defender.ActiveSpell.Definition != null
            && m_defender.ActiveSpell.Definition.CastTrigger == SpellCastTrigger.Castable;
    }

    private void Refresh()
    {
        if (m_activeEffect != null)
        {
            m_activeEffect.SetActive(IsCastable() && m_defender.ActiveSpell.HasOngoingEffects());
        }
    }
}
