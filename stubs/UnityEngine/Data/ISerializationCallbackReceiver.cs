// Stand-in for Unity's UnityEngine.ISerializationCallbackReceiver: JsonUtility calls it before writing and after reading an object.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
