using System;
using UnityEngine;

/// <summary>
/// Marks an object (a popup's anniversary dressing, or its anniversary variant) that is shown only during the game's
/// yearly anniversary celebration; inverted, it is the variant shown the rest of the year.
/// </summary>
public class AnniversaryOnly : MonoBehaviour
{
    // The celebration: these days of this month, every year (UTC)
    private const int AnniversaryMonth = 11;
    private const int AnniversaryFirstDay = 1;
    private const int AnniversaryLastDay = 14;

    [SerializeField]
    private bool m_hideDuringAnniversary = false;

    public static bool IsAnniversary()
    {
        DateTime now = TimeManager.Instance != null ? DKCTime.UtcNow : DateTime.UtcNow;
        return now.Month == AnniversaryMonth && now.Day >= AnniversaryFirstDay && now.Day <= AnniversaryLastDay;
    }

    private void Awake()
    {
        Refresh();
    }

    /// <summary>Shows or hides the object for today's date.</summary>
    public void Refresh()
    {
        gameObject.SetActive(IsAnniversary() != m_hideDuringAnniversary);
    }
}
