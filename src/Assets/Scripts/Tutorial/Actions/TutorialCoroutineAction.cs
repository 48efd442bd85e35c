using System.Collections;
using UnityEngine;

/// <summary>
/// A tutorial step that runs as a coroutine (on the TutorialManager) and is finished when the coroutine ends.
/// </summary>
public abstract class TutorialCoroutineAction : TutorialAction
{
    private Coroutine m_routine = null;
    private bool m_running = false;

    public sealed override void Perform()
    {
        m_running = true;
        Coroutine routine = ManagerCollection.Get<TutorialManager>().StartCoroutine(Run());
        if (m_running)
        {
            m_routine = routine;
        }
    }

    public override void TidyUp()
    {
        if (m_routine != null)
        {
            TutorialManager manager = ManagerCollection.Get<TutorialManager>();
            if (manager != null)
            {
                manager.StopCoroutine(m_routine);
            }
            m_routine = null;
        }
        m_running = false;
    }

    protected abstract IEnumerator PerformRoutine();

    private IEnumerator Run()
    {
        yield return PerformRoutine();

        m_running = false;
        m_routine = null;
        Finished();
    }
}
