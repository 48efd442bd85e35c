// Stand-in for the cloud-save platform's manager: one platform, whose cloud is the folder "cloud" under Application.persistentDataPath.
using System.IO;
using UnityEngine;

namespace MelriLor.CloudSave
{
    public class CloudSaveManager
    {
        private static CloudSaveManager s_instance;
        private readonly CloudSavePlatform m_platform;

        private CloudSaveManager(CloudSavePlatform platform)
        {
            m_platform = platform;
        }

        public static bool HasInstance => s_instance != null;

        public static CloudSavePlatform Platform => s_instance?.m_platform;

        public static CloudSavePlatform Initialise()
        {
            if (s_instance == null)
            {
                s_instance = new CloudSaveManager(new CloudSavePlatform(Path.Combine(Application.persistentDataPath, "cloud")));
            }
            return s_instance.m_platform;
        }

        public static void Shutdown()
        {
            s_instance = null;
        }
    }
}
