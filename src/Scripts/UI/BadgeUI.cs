using UnityEngine;

/// <summary>
/// A class for displaying certain badges based on what type of badge is needed.
/// </summary>
public class BadgeUI : MonoBehaviour
{
    /// <summary>
    /// The exclamation badge, which is just "!".
    /// </summary>
    [SerializeField]
    private Badge m_exclaimBadge;
    /// <summary>
    /// The new badge, which is just "New!"
    /// </summary>
    [SerializeField]
    private Badge m_newBadge;
    /// <summary>
    /// The badge that displays a number, so it can be varied.
    /// </summary>
    [SerializeField]
    private CountBadge m_countBadge;

    /// <summary>
    /// Special Generic Badge
    /// </summary>
    [SerializeField]
	private Badge m_specialBadge;

    /// <summary>
    /// Sets up a badge based on the badge type.
    /// </summary>
    /// <param name="type">The badge type (new, exclaimation, or count)</param>
    /// <param name="badgeCount">The number to display on the badge if its a count badge.</param>
    public void SetBadge(BadgeTypes type, int badgeCount)
    {
        Badge badge = null;

        switch (type)
        {
            // badge stays null, so every assigned badge is hidden below.
            case BadgeTypes.None:
            break;
            case BadgeTypes.New:
            badge = m_newBadge;
            // Importance 0 makes AnimationEnabled false, so the New badge never bounces.
            badge.AnimationImportance = 0;
            break;

            case BadgeTypes.Exclaimation:
            badge = m_exclaimBadge;
            badge.AnimationImportance = 2;
            break;

            case BadgeTypes.Count:
            badge = m_countBadge;

            // The count doubles as importance: 0 or less means no bounce, and larger counts bounce
            // faster until Update clamps them at 10.
            badge.AnimationImportance = badgeCount;

            if (m_countBadge != null)
            {
                m_countBadge.SetCount(badgeCount);
            }
            break;
            
            case BadgeTypes.Special:
            badge = m_specialBadge;
            badge.AnimationImportance = 1;
            break;
        }

        // Only the chosen badge is shown. Fields left unassigned compare equal to a null badge,
        // but Show skips them.
        Show(m_exclaimBadge, badge == m_exclaimBadge);
        Show(m_newBadge, badge == m_newBadge);
        Show(m_countBadge, badge == m_countBadge);
        Show(m_specialBadge, badge == m_specialBadge);
    }

    /// <summary>
    /// Displays the given badge based on the shouldShow boolean.
    /// </summary>
    /// <param name="badge">The Badge object.</param>
    /// <param name="shouldShow">If the badge should show</param>
    private void Show(Badge badge, bool shouldShow)
    {
        // Unassigned badge fields are ignored, not treated as errors.
        if (badge != null)
        {
            badge.gameObject.SetActive(shouldShow);
        }
    }
}
