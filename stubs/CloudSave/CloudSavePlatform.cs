// Stand-in for the cloud-save platform: the cloud copy of the profile is one file in a folder standing in for the cloud.
// A conflict is a cloud copy whose identifier (what the conflict popup shows) differs from the local profile's.
using System;
using System.IO;
using UnityEngine;

namespace MelriLor.CloudSave
{
    public class CloudSavePlatform
    {
        private const string FileName = "profile.json";

        private readonly string m_folder;

        public CloudSavePlatform(string folder)
        {
            m_folder = folder;
        }

        public bool IsResolvingConflict { get; private set; }

        public CloudProfile Load()
        {
            string path = Path.Combine(m_folder, FileName);
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                var record = JsonUtility.FromJson<CloudFileRecord>(File.ReadAllText(path));
                CloudSaveIdentifier identifier = null;
                if (!string.IsNullOrEmpty(record.identifierType))
                {
                    Type type = Type.GetType(record.identifierType);
                    if (type == null || !typeof(CloudSaveIdentifier).IsAssignableFrom(type))
                    {
                        Debug.LogError("CloudSavePlatform: unknown identifier type " + record.identifierType);
                        return null;
                    }
                    identifier = (CloudSaveIdentifier)JsonUtility.FromJson(record.identifier, type);
                }
                return new CloudProfile(identifier, record.data);
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
                Debug.LogError("CloudSavePlatform: could not read the cloud profile: " + ex.Message);
                return null;
            }
        }

        // Refused while a conflict waits for the player's choice, so the cloud copy stays as it was shown.
        public bool Save(CloudProfile profile)
        {
            if (profile == null || IsResolvingConflict)
            {
                return false;
            }
            Type type = profile.CloudIdentifier?.GetType();
            var record = new CloudFileRecord
            {
                identifierType = type == null ? null : type.FullName + ", " + type.Assembly.GetName().Name,
                identifier = type == null ? null : JsonUtility.ToJson(profile.CloudIdentifier),
                data = profile.Data
            };
            try
            {
                Directory.CreateDirectory(m_folder);
                string path = Path.Combine(m_folder, FileName);
                File.WriteAllText(path + ".tmp", JsonUtility.ToJson(record, true));
                File.Move(path + ".tmp", path, true);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Debug.LogError("CloudSavePlatform: could not write the cloud profile: " + ex.Message);
                return false;
            }
        }

        // True when the cloud holds a copy that differs from the local profile; the platform then waits for ResolveConflict.
        public bool TryFindConflict(CloudProfile local, out CloudProfile cloud)
        {
            cloud = Load();
            if (local == null || cloud == null || IsSame(local, cloud))
            {
                return false;
            }
            IsResolvingConflict = true;
            return true;
        }

        // The chosen copy becomes the cloud copy.
        public void ResolveConflict(CloudProfile chosen)
        {
            IsResolvingConflict = false;
            Save(chosen);
        }

        private static bool IsSame(CloudProfile a, CloudProfile b)
        {
            if (a.CloudIdentifier == null || b.CloudIdentifier == null)
            {
                return a.CloudIdentifier == null && b.CloudIdentifier == null && a.Data == b.Data;
            }
            return a.CloudIdentifier.Matches(b.CloudIdentifier);
        }

        [Serializable]
        private class CloudFileRecord
        {
            public string identifierType;
            public string identifier;
            public string data;
        }
    }
}
