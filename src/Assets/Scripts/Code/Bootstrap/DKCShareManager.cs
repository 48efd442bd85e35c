using UnityEngine;

/// <summary>
/// Sharing of the player's dungeon to social networks.
/// </summary>
public class DKCShareManager : MonoBehaviour
{
}
