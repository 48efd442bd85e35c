using System;
using MelriLor.Core;

namespace MelriLor.Notifications
{
    /// <summary>
    /// Registers the device for push notifications. There is no push service on this platform:
    /// registering succeeds at once with a token made on the device, and no push ever arrives.
    /// </summary>
    public class PushNotifications : Singleton<PushNotifications>
    {
        private string m_deviceToken = null;

        public event Action<string> DeviceRegistered;

        public void RegisterDevice()
        {
            if (m_deviceToken == null)
            {
                m_deviceToken = Guid.NewGuid().ToString("N");
                Log.Info("PushNotifications | Device registered, token {0}", m_deviceToken);
            }

            if (DeviceRegistered != null)
            {
                DeviceRegistered(m_deviceToken);
            }
        }
    }
}
