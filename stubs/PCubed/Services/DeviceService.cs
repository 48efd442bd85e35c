// Stand-in for the PCubed client's DeviceService: records this device's platform and versions against the signed-in user.
using System;
using MelriLor.PCubed.AppServer;
using UnityEngine;

namespace MelriLor.PCubed.Services
{
    public class DeviceService : OnlineService
    {
        public AsyncPCubedOperation<bool> RegisterDeviceInformation()
        {
            string information = string.Format("{0}; app {1}; {2}", Application.platform, Application.version, Environment.OSVersion);
            return SendAsUser("device/register", (r, user) =>
            {
                PCubedBackend.RegisterDevice(user.PCubedID, information);
                return true;
            });
        }
    }
}
