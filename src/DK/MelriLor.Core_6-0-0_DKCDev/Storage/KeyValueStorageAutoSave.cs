using UnityEngine;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// The storage's hidden object (kept across scenes): writes the store out at the end of a frame that
    /// changed it, when the app pauses or quits, and when the engine tears the object down.
    /// </summary>
    internal sealed class KeyValueStorageAutoSave : MonoBehaviour
    {
        private void LateUpdate()
        {
            KeyValueStorage.Instance.Save();
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                KeyValueStorage.Instance.Save();
            }
        }

        private void OnApplicationQuit()
        {
            KeyValueStorage.Instance.Save();
        }

        private void OnDestroy()
        {
            KeyValueStorage.Instance.Save();
        }
    }
}
