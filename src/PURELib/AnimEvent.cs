/*
 * Lets animation events fire named UnityEvents set up in the inspector, optionally after a delay,
 * and offers helpers to destroy or hide objects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AnimEvent : MonoBehaviour
{
    [System.Serializable]
    public class EventData
    {
        public string Name;
        public float Delay;
        public UnityEvent Event;
    }

    public EventData[] Events;

    public void TriggerAnimationEvent(string key)
    {
        // While the component is disabled, incoming events are ignored.
        if (enabled)
		{
            for (int i = 0; i < Events.Length; i++)
            {
                EventData data = Events[i];
                // Every entry whose name matches fires, not only the first one.
                if (data.Name == key)
                {
                    // A delay of zero or less fires at once; otherwise a coroutine waits, and it
                    // stops if this object is deactivated or destroyed first.
                    if (data.Delay <= 0)
                    {
                        data.Event.Invoke();
                    }
                    else
                    {
                        StartCoroutine(Invoke(data));
                    }
                }
            }
        }
    }

    private IEnumerator Invoke(EventData ev)
    {
        yield return new WaitForSeconds(ev.Delay);
        ev.Event.Invoke();
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }

	public void DestroyObject(GameObject obj){
		Destroy(obj);
	}

    public void HideSelf()
    {
        gameObject.SetActive(false);
    }
}
