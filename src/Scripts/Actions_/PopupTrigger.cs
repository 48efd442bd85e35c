/*
 * Counts hits that subclasses report through OnTriggerHit and asks the SceneTransitionManager to
 * show the subclass's popup each time the running count equals a configured trigger point. The
 * count is saved to KeyValueStorage under the subclass's profile key and loaded from it. A count
 * of -1 means the triggers are off.
 */
using UnityEngine;

using MelriLor.Core.Storage;
using MelriLor.Core;

public abstract class PopupTrigger : MonoBehaviour, IProfileDelegate
{
    [SerializeField]
    [Tooltip("How many times to hit the environment before triggering the rate game")]
    private int[] m_triggerPoints = null;

    private int m_triggerCount = 0;

    protected abstract string TriggerProfileName { get; }
    protected abstract PopupType PopupType { get; }

    protected void OnTriggerHit()
    {
        // -1 is the value DisableTriggers sets. SaveProfile stores it like any other count, so the
        // triggers stay off after a save and load.
        if(m_triggerCount == -1)
        {
            return;
        }
        m_triggerCount++;
        // A trigger point listed twice launches the popup twice on the same hit.
        for (int i = 0; i < m_triggerPoints.Length; i++)
        {
            if (m_triggerPoints[i] == m_triggerCount)
            {
                LaunchRateGamePopup();
            }
        }
    }

    private void LaunchRateGamePopup()
    {
        ManagerCollection.Get<SceneTransitionManager>().ShowPopup(PopupType);
    }

    public void DisableTriggers()
    {
        m_triggerCount = -1;
    }

    #region IProfileDelegate

    public string Id
    {
        get
        {
            return GetType().Name;
        }
    }

    public void SaveProfile()
    {
        KeyValueStorage.SetValue(TriggerProfileName, m_triggerCount);
    }

    public void LoadProfile()
    {
        m_triggerCount = (int)KeyValueStorage.GetValue(TriggerProfileName, 0);
    }

    public void PostLoadProfile()
    {
    }

    #endregion
}
