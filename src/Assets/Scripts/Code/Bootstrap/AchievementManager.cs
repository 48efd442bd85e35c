using UnityEngine;

/// <summary>
/// Platform achievements of the player's progress.
/// </summary>
public class AchievementManager : MonoBehaviour
{
}
