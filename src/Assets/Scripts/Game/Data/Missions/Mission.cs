using System;

/// <summary>
/// A mission: progress towards the values of its definition's stages, one stage after the other.
/// </summary>
public class Mission
{
    private MissionDefinition m_definition;
    private double m_progress = 0.0;

    public Mission(MissionDefinition definition)
    {
        m_definition = definition;
    }

    public MissionDefinition Definition { get { return m_definition; } }

    public double Progress { get { return m_progress; } }

    /// <summary>The stage being worked on: how many stage values the progress has reached.</summary>
    public int CurrentStageIndex
    {
        get
        {
            int stage = 0;
            while (stage < StageCount && m_progress >= m_definition.Values[stage])
            {
                stage++;
            }
            return stage;
        }
    }

    public bool IsCompleted { get { return CurrentStageIndex >= StageCount; } }

    private int StageCount { get { return m_definition.Values != null ? m_definition.Values.Count : 0; } }

    /// <summary>Adds to the progress.</summary>
    public void Upgrade(double amount)
    {
        if (amount > 0.0 && !IsCompleted)
        {
            SetProgress(m_progress + amount);
        }
    }

    /// <summary>Raises the progress to the value (for missions counting a level reached rather than things done).</summary>
    public void UpgradeTo(int value)
    {
        if (value > m_progress && !IsCompleted)
        {
            SetProgress(value);
        }
    }

    public void Load(double progress)
    {
        m_progress = Math.Max(0.0, progress);
    }

    private void SetProgress(double progress)
    {
        int oldStage = CurrentStageIndex;
        m_progress = progress;
        if (CurrentStageIndex != oldStage)
        {
            DKCLog.Log(string.Format("Mission {0} reached stage {1}/{2}", m_definition.ID, CurrentStageIndex, StageCount));
        }

        MissionManager manager = ManagerCollection.Get<MissionManager>();
        if (manager != null)
        {
            SingletonInstance<Profile>.Instance.QueueSave(manager);
        }
    }
}
