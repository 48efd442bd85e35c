using UnityEngine;

/// <summary>
/// Purchases made through the platform's app store.
/// </summary>
public class AppStorePurchaseManager : MonoBehaviour
{
}
