using UnityEngine;

namespace MelriLor.CrossPromo
{
    /// <summary>
    /// Cross-promotion of the maker's other games; added to the App once the game starts, where the restrictions allow it.
    /// </summary>
    public class CrossPromo : MonoBehaviour
    {
    }
}
