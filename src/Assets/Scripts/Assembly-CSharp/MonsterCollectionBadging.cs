/*
 * Sets the BadgeUI on the same object from counts summed over the character, trap and spell card
 * managers. It shows a count badge for items ready to level, otherwise a New badge for new items,
 * otherwise nothing, and the first two only when the MonsterCollection area is available. The
 * badge is recomputed on enable and on any new-status or purchase event from the three managers.
 * Awake caches the managers, OnEnable subscribes and OnDisable unsubscribes, so the handlers only
 * run while the object is enabled.
 */
using UnityEngine;

/// <summary>
/// Guarantees that GetComponent in Awake finds a BadgeUI.
/// </summary>
[RequireComponent(typeof(BadgeUI))]
public class MonsterCollectionBadging : MonoBehaviour
{
    BadgeUI m_monstersBadge;

    CharacterManager m_characterManager;
    TrapManager m_trapManager;
    SpellCardManager m_spellCardManager;

    void Awake()
    {
        m_monstersBadge = GetComponent<BadgeUI>();
        m_characterManager = ManagerCollection.Get<CharacterManager>();
        m_trapManager = ManagerCollection.Get<TrapManager>();
        m_spellCardManager = ManagerCollection.Get<SpellCardManager>();
    }

    void OnEnable()
    {
        m_characterManager.OnNewStatusChanged += Refresh;
        m_characterManager.OnDefenderPurchased += OnDefenderPurchased;

        m_trapManager.OnNewStatusChanged += Refresh;
        m_trapManager.OnTrapPurchased += OnTrapPurchased;

        m_spellCardManager.OnNewStatusChanged += Refresh;
        m_spellCardManager.OnSpellCardPurchased += OnSpellCardPurchased;


        // Recomputes at once so the badge is correct after a re-enable, even if events were missed
        // while disabled.
        Refresh();
    }

    void OnDisable()
    {
        m_characterManager.OnNewStatusChanged -= Refresh;
        m_characterManager.OnDefenderPurchased -= OnDefenderPurchased;

        m_trapManager.OnNewStatusChanged -= Refresh;
        m_trapManager.OnTrapPurchased -= OnTrapPurchased;

        m_spellCardManager.OnNewStatusChanged -= Refresh;
        m_spellCardManager.OnSpellCardPurchased -= OnSpellCardPurchased;
    }

    /// <summary>
    /// These three handlers ignore the purchased item and its number and just recompute.
    /// </summary>
    void OnDefenderPurchased(Defender d, int i)
    {
        Refresh();
    }

    void OnTrapPurchased(Trap d, int i)
    {
        Refresh();
    }

    void OnSpellCardPurchased(SpellCard d, int i)
    {
        Refresh();
    }

    void Refresh()
    {
        bool collectionUnlocked = ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.MonsterCollection).IsAvailable;

        // Sums across all three managers, for example 2 new defenders and 1 new trap give 3.
        int newUnits = m_characterManager.NewDefenderCount(true) + m_trapManager.NewTrapCount(true) + m_spellCardManager.NewSpellCardCount(true);
        int readyToUpgrade = m_characterManager.ReadyToLevelDefenderCount() + m_trapManager.ReadyToLevelTrapCount() + m_spellCardManager.ReadyToLevelSpellCardCount();

        // Upgrades take priority, so 1 ready to level with 5 new shows a count badge of 1.
        if (readyToUpgrade > 0 && collectionUnlocked)
        {
            m_monstersBadge.SetBadge(BadgeTypes.Count, readyToUpgrade);
        }
        else
        {
            if (newUnits > 0 && collectionUnlocked)
            {
                // readyToUpgrade is not above zero here, because the first branch would otherwise
                // have been taken.
                m_monstersBadge.SetBadge(BadgeTypes.New, readyToUpgrade);
            }
            else
            {
                m_monstersBadge.SetBadge(BadgeTypes.None, 0);
            }
        }
    }
}
