using UnityEngine;

namespace Clicker.Core
{
    public interface IManagerCollection
    {
        T GetManager<T>() where T : MonoBehaviour;
    }
}
