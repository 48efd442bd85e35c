/// <summary>
/// A tutorial step that does its work at once and is finished straight away.
/// </summary>
public abstract class InstantTutorialAction : TutorialAction
{
    public sealed override void Perform()
    {
        PerformInstant();
        Finished();
    }

    protected abstract void PerformInstant();
}
