using UnityEngine;

/// <summary>
/// Platform leaderboards of the player's scores.
/// </summary>
public class LeaderboardManager : MonoBehaviour
{
}
