using UnityEngine;

/// <summary>
/// A spell card shown on its own (in offers), as a card front.
/// </summary>
public class StandaloneSpellCard : MonoBehaviour
{
    [SerializeField]
    private CollectablePopulator m_cardPopulator;

    private SpellCard m_spellCard;

    public void Initialise(SpellCard spellCard)
    {
        m_spellCard = spellCard;
        if (m_cardPopulator != null && spellCard != null)
        {
            m_cardPopulator.Populate(spellCard);
        }
    }
}
