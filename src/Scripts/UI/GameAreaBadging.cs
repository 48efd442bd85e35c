using UnityEngine;

/// <summary>
/// Shows the badge the game area manager sets on an area (the inbox's unseen message count, the daily login's "!") on the area's button.
/// </summary>
[RequireComponent(typeof(BadgeUI))]
public class GameAreaBadging : MonoBehaviour
{
    [SerializeField]
    private GameAreas m_area;

    private BadgeUI m_badge;
    private GameAreaManager m_gameAreaManager;

    private void Awake()
    {
        m_badge = GetComponent<BadgeUI>();
        m_gameAreaManager = ManagerCollection.Get<GameAreaManager>();
    }

    private void OnEnable()
    {
        m_gameAreaManager.OnGameAreaUpdated += OnGameAreaUpdated;
        OnGameAreaUpdated(m_gameAreaManager.GetArea(m_area));
    }

    private void OnDisable()
    {
        m_gameAreaManager.OnGameAreaUpdated -= OnGameAreaUpdated;
    }

    private void OnGameAreaUpdated(IGameAreaState state)
    {
        if (state.GameArea == m_area)
        {
            m_badge.SetBadge(state.Badge, state.BadgeCount);
        }
    }
}
