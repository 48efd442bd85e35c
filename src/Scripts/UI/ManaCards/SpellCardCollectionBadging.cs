/*
 * Shows a New badge carrying the spell card manager's count of new cards, or no badge when that
 * count is zero. It refreshes on enable and whenever the manager raises its new-status event.
 */
using UnityEngine;

[RequireComponent(typeof(BadgeUI))]
public class SpellCardCollectionBadging : MonoBehaviour
{
    private BadgeUI m_badge;
    private SpellCardManager m_manager;

    private void Awake()
    {
        m_badge = GetComponent<BadgeUI>();
        // The manager is cached so OnDisable removes the handler from the same instance.
        m_manager = ManagerCollection.Get<SpellCardManager>();
    }

    private void OnEnable()
    {
        m_manager.OnNewStatusChanged += Refresh;
        Refresh();
    }

    private void OnDisable()
    {
        m_manager.OnNewStatusChanged -= Refresh;
    }

    private void OnPurchased(SpellCard s, int i)
    {
        Refresh();
    }

    private void Refresh()
    {
        int spellCardsNew = m_manager.NewSpellCardCount();
        if (spellCardsNew == 0)
        {
            m_badge.SetBadge(BadgeTypes.None, 0);
        }
        else
        {
            m_badge.SetBadge(BadgeTypes.New, spellCardsNew);
        }
    }
}
