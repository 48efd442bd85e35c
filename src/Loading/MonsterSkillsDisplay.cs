using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a monster, trap or spell card does: its spells' descriptions.
/// </summary>
public class MonsterSkillsDisplay : MonoBehaviour
{
    [SerializeField]
    private Text m_activeSkillText = null;

    [SerializeField]
    private GameObject m_passiveSkillContainer = null;

    [SerializeField]
    private Text m_passiveSkillText = null;

    public void SetDefender(Defender defender)
    {
        if (defender == null)
        {
            return;
        }

        SetText(m_activeSkillText, DescribeSpell(defender, defender.ActiveSpell));

        string passive = DescribeSpell(defender, defender.PassiveSpell);
        SetPassive(passive);
    }

    public void SetSpellCard(SpellCard spellCard)
    {
        if (spellCard == null)
        {
            return;
        }

        SetText(m_activeSkillText, DescribeSpell(spellCard, spellCard.ActiveSpell));
        SetPassive(null);
    }

    public void SetTrap(Trap trap)
    {
        if (trap == null)
        {
            return;
        }

        SetText(m_activeSkillText, DescribeSpell(trap, trap.ActiveSpell));
        SetPassive(null);
    }

    private static string DescribeSpell(ISpellCaster caster, ISpell spell)
    {
        if (spell == null || spell.Definition == null)
        {
            return null;
        }
        return LocalisationStrings.GetFullSpellDescription(caster, spell.Definition);
    }

    private void SetPassive(string text)
    {
        bool hasPassive = !string.IsNullOrEmpty(text);
        if (m_passiveSkillContainer != null)
        {
            m_passiveSkillContainer.SetActive(hasPassive);
        }
        SetText(m_passiveSkillText, text);
    }

    private static void SetText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value ?? string.Empty;
        }
    }
}
