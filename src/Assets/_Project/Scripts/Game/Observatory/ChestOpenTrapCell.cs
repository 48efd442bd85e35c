/*
 * Fills a trap card cell: the frame at trap.Level plus the passed levels, the rarity frame, and a
 * duplicate display that is always shown.
 */
using UnityEngine;

public class ChestOpenTrapCell : MonoBehaviour
{
    [SerializeField] private TrapFrameDisplay m_frameDisplay;
    [SerializeField] private CollectableFramePopulator m_monsterRarity;
    [SerializeField] private CollectableDuplicateDisplay m_duplicateDisplay;
        
    public void Initialise(Trap trap, int duplicates, int levels)
    {
        m_frameDisplay.SetTrap(trap, trap.Level + levels, false);
        m_monsterRarity.Populate(trap);
        m_duplicateDisplay.gameObject.SetActive(true);
        m_duplicateDisplay.Initialise(trap, duplicates);
    }
}
