using UnityEngine;

namespace MelriLor.Localisation
{
    /// <summary>
    /// An asset that can be loaded from somewhere (Resources folder, asset bundle) and unloaded.
    /// </summary>
    public interface IResource
    {
        T LoadAsset<T>() where T : Object;

        T LoadAsset<T>(string subAssetName) where T : Object;

        void Unload();

        bool IsValid();
    }
}
