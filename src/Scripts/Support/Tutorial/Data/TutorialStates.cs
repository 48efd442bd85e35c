/// <summary>
/// A tutorial's progress: waiting for its conditions, running, finished for this session, or done for good.
/// </summary>
public enum TutorialStates
{
    Idle = 0,
    Running = 1,
    FinishedForNow = 2,
    Completed = 3
}
