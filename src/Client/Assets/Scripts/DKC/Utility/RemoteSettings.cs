/*
 * Serialized asset holding per-platform switches for profile backups, profile-loss and
 * profile-update reporting, and remote verification, exposed through read-only properties.
 */
using System;
using UnityEngine;

public class RemoteSettings : ScriptableObject
{
    [Serializable]
    public class PlatformSettings
    {
        /// <summary>
        /// Unless the asset overrides them, reporting is off while backups and remote verification
        /// are on.
        /// </summary>
        [SerializeField] private bool m_submitProfileUpdates = false;
        [SerializeField] private bool m_submitProfileLoss = false;
        [SerializeField] private bool m_saveProfileBackup = true;
        [SerializeField] private bool m_remoteVerification = true;

        public bool IsSavingProfileBackup { get { return m_saveProfileBackup; } }
        public bool IsReportingProfileLossEnabled { get { return m_submitProfileLoss; } }
        public bool IsReportingProfileUpdatesEnabled { get { return m_submitProfileUpdates; } }
        public bool IsRemoteVerificationEnabled { get { return m_remoteVerification; } }
    }

    [SerializeField] PlatformSettings m_androidSettings = null;
    [SerializeField] PlatformSettings m_iosSettings = null;

    public PlatformSettings Settings { get { return m_androidSettings; } }
}
