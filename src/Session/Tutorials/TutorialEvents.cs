/*
 * Static dismissal event; firing with no subscribers does nothing because of the null check.
 */
using System;

public static class TutorialEvents
{
    public static event Action OnTutorialDismissed;

    public static void FireOnTutorialDismissed()
    {
        if (OnTutorialDismissed != null)
        {
            OnTutorialDismissed();
        }
    }
}
