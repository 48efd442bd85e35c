using UnityEngine;

/// <summary>
/// Asks the player to turn notifications on at the right moments.
/// </summary>
public class EnableNotificationsTrigger : MonoBehaviour
{
}
