// Stand-in for the cloud-save platform's profile: the saved game's data with the identifier that sums it up (time played, currencies...).
using UnityEngine;

namespace MelriLor.CloudSave
{
    public class CloudProfile
    {
        public CloudProfile(CloudSaveIdentifier cloudIdentifier, string data)
        {
            CloudIdentifier = cloudIdentifier;
            Data = data;
        }

        public CloudSaveIdentifier CloudIdentifier { get; }

        public string Data { get; }
    }

    // The game's identifier derives from this; its serialized fields are saved with the profile and compared for conflicts.
    public abstract class CloudSaveIdentifier
    {
        public virtual bool Matches(CloudSaveIdentifier other)
        {
            return other != null && other.GetType() == GetType() && JsonUtility.ToJson(other) == JsonUtility.ToJson(this);
        }
    }
}
