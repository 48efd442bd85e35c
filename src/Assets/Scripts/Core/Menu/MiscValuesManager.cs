using UnityEngine;

/// <summary>
/// Holds the game's miscellaneous tuning values: the timers (free chest, IVI wheel...).
/// </summary>
public class MiscValuesManager : MonoBehaviour, IDataLoadable
{
    private TimerValues m_timerValues = null;

    public TimerValues TimerValues
    {
        get { return m_timerValues; }
    }

    public void LoadData(IDataLoader loader)
    {
        loader.Load(TimerValues.ResourcesDataFile, ref m_timerValues);
    }
}
