// Stand-in for Unity's UnityEngine.SendMessageOptions: whether GameObject.SendMessage wants a receiver.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
