using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps copies of prefabs for reuse: Spawn hands out a free copy (or makes one), Despawn puts it back, hidden under the pool.
/// </summary>
public abstract class PrefabPool<T> : MonoBehaviour where T : Component
{
    private readonly Dictionary<T, List<T>> m_freeInstances = new Dictionary<T, List<T>>();
    private readonly Dictionary<T, T> m_prefabOfInstance = new Dictionary<T, T>();

    public T Spawn(T prefab, Transform parent, bool active)
    {
        if (prefab == null)
        {
            return null;
        }

        T instance = null;
        List<T> free;
        if (m_freeInstances.TryGetValue(prefab, out free))
        {
            while (instance == null && free.Count > 0)
            {
                instance = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
            }
        }

        if (instance == null)
        {
            instance = Instantiate(prefab, parent, false);
            m_prefabOfInstance[instance] = prefab;
        }
        else
        {
            instance.transform.SetParent(parent, false);
        }

        instance.gameObject.SetActive(active);
        return instance;
    }

    public void Despawn(T instance)
    {
        if (instance == null)
        {
            return;
        }

        T prefab;
        if (!m_prefabOfInstance.TryGetValue(instance, out prefab))
        {
            // Not one of ours
            Destroy(instance.gameObject);
            return;
        }

        instance.gameObject.SetActive(false);
        instance.transform.SetParent(transform, false);

        List<T> free;
        if (!m_freeInstances.TryGetValue(prefab, out free))
        {
            free = new List<T>();
            m_freeInstances[prefab] = free;
        }

        if (!free.Contains(instance))
        {
            free.Add(instance);
        }
    }

    public void Despawn(T instance, float delay)
    {
        if (delay <= 0f)
        {
            Despawn(instance);
            return;
        }
        StartCoroutine(DespawnLater(instance, delay));
    }

    private IEnumerator DespawnLater(T instance, float delay)
    {
        yield return new WaitForSeconds(delay);
        Despawn(instance);
    }
}
