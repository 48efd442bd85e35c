using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A collectable's duplicates bar: the copies owned towards its next level, and the copies just gained when there are some.
/// </summary>
public class CollectableDuplicateDisplay : MonoBehaviour
{
    [SerializeField]
    private Image m_progressFill = null;

    [SerializeField]
    private Text m_progressText = null;

    [SerializeField]
    private GameObject m_gainedContainer = null;

    [SerializeField]
    private Text m_gainedText = null;

    /// <summary>
    /// Shows the collectable's duplicates; gainedDuplicates is how many were just added (-1 when none are being shown).
    /// </summary>
    public void Initialise(ICollectable collectable, int gainedDuplicates)
    {
        int owned;
        int required;
        GetDuplicates(collectable, out owned, out required);

        if (m_progressFill != null)
        {
            m_progressFill.fillAmount = required > 0 ? Mathf.Clamp01((float)owned / required) : 1f;
        }

        if (m_progressText != null)
        {
            m_progressText.text = required > 0 ? string.Format("{0}/{1}", owned, required) : owned.ToString();
        }

        bool showGained = gainedDuplicates >= 0;
        if (m_gainedContainer != null)
        {
            m_gainedContainer.SetActive(showGained);
        }
        if (showGained && m_gainedText != null)
        {
            m_gainedText.text = "+" + gainedDuplicates;
        }
    }

    private static void GetDuplicates(ICollectable collectable, out int owned, out int required)
    {
        owned = 0;
        required = 0;

        Defender defender = collectable as Defender;
        if (defender != null)
        {
            owned = defender.Duplicates;
            required = defender.DuplicatesRequiredForNextLevel();
            return;
        }

        SpellCard spellCard = collectable as SpellCard;
        if (spellCard != null)
        {
            owned = spellCard.Duplicates;
            required = spellCard.DuplicatesRequiredForNextLevel();
            return;
        }

        Trap trap = collectable as Trap;
        if (trap != null)
        {
            owned = trap.Duplicates;
            required = trap.DuplicatesRequiredForNextLevel();
        }
    }
}
