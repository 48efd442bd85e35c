using System;

/// <summary>
/// One step of a tutorial: Perform starts it, Finished tells the tutorial to go on to the next step, TidyUp undoes what it hooked.
/// </summary>
public abstract class TutorialAction
{
    public event Action OnComplete;

    public abstract void Perform();

    public virtual void TidyUp()
    {
    }

    protected void Finished()
    {
        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}
