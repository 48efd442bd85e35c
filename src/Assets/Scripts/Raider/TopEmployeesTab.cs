/*
 * Holds six serialized leaderboard entry references, three numbered and three named above, local
 * and below, and has no code that uses them.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Localisation;

public class TopEmployeesTab : MonoBehaviour
{
    [Header("Leaderboard entries")]
    [SerializeField] private LeaderboardEntryPopulator m_number1 = null;
    [SerializeField] private LeaderboardEntryPopulator m_number2 = null;
    [SerializeField] private LeaderboardEntryPopulator m_number3 = null;
    [SerializeField] private LeaderboardEntryPopulator m_above = null;
    [SerializeField] private LeaderboardEntryPopulator m_local = null;
    [SerializeField] private LeaderboardEntryPopulator m_below = null;
}
