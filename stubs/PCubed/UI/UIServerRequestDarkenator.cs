// Stand-in for the PCubed client's UIServerRequestDarkenator: the screen darkener behind server waits; fading out hides it at once.
using UnityEngine;

namespace MelriLor.PCubed
{
    public class UIServerRequestDarkenator : MonoBehaviour
    {
        public void FadeOut()
        {
            gameObject.SetActive(false);
        }
    }
}
