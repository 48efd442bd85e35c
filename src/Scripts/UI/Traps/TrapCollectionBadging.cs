/*
 * Shows a New badge with the trap manager's new-trap count, but only while the monster collection
 * area is available. If the area is unavailable or the count is zero, the badge is cleared. It
 * refreshes on enable and on the manager's new-status event, and area availability is read only at
 * refresh time.
 */
using UnityEngine;

[RequireComponent(typeof(BadgeUI))]
public class TrapCollectionBadging : MonoBehaviour
{
    private BadgeUI m_badge;
    private TrapManager m_manager;

    private void Awake()
    {
        m_badge = GetComponent<BadgeUI>();
        m_manager = ManagerCollection.Get<TrapManager>();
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
    
    private void OnPurchased(Trap t, int i)
    {
        Refresh();
    }
    
    private void Refresh()
    {
        bool available = ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.MonsterCollection).IsAvailable;
        int trapsUnlocked = m_manager.NewTrapCount();
        if (trapsUnlocked == 0 || !available)
        {
            m_badge.SetBadge(BadgeTypes.None, 0);
        }
        else
        {
            m_badge.SetBadge(BadgeTypes.New, trapsUnlocked);
        }
    }
}
