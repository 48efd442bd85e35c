// Stand-in for the PCubed client's UIServerRequestIndicator: the waiting-for-server spinner, loading while its object is active; nothing is drawn.
using UnityEngine;

namespace MelriLor.PCubed
{
    public class UIServerRequestIndicator : MonoBehaviour
    {
        public void StopLoading()
        {
            gameObject.SetActive(false);
        }
    }
}
