/*
 * Holds the RemoteSettings asset loaded from "Data/RemoteSettings" and hands it out, creating a
 * blank instance if LoadData has not supplied one.
 */
using UnityEngine;

public class RemoteSettingsManager : MonoBehaviour, IDataLoadable
{
    RemoteSettings m_remoteSettings = null;
    public RemoteSettings RemoteSettings
    {
        get
        {
            // Caches the created instance, so later reads return the same object.
            if (m_remoteSettings == null)
            {
                m_remoteSettings = new RemoteSettings();
            }

            return m_remoteSettings;
        }
    }

    // ----- Data Loadable Interface -----
    public void LoadData(IDataLoader loader)
    {
        loader.Load("Data/RemoteSettings", ref m_remoteSettings);
    }
}
