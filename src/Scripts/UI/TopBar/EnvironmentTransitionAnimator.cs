using UnityEngine;

/// <summary>
/// Moves the view to the next (right) or previous (left) dungeon location for the top bar's navigation arrows,
/// playing the matching slide.
/// </summary>
public class EnvironmentTransitionAnimator : SingletonInstance<EnvironmentTransitionAnimator>
{
    [SerializeField]
    private Animator m_animator;

    public void TransitionRight()
    {
        Transition(true);
    }

    public void TransitionLeft()
    {
        Transition(false);
    }

    private void Transition(bool right)
    {
        if (SingletonInstance<EnvironmentManager>.Instance == null || !EnvironmentManager.IsInOwnDungeon)
        {
            return;
        }

        int previousIndex = EnvironmentManager.CurrentEnvironmentIndex;
        if (right)
        {
            EnvironmentManager.UI._OnNextLocation();
        }
        else
        {
            EnvironmentManager.UI._OnPreviousLocation();
        }

        if (EnvironmentManager.CurrentEnvironmentIndex != previousIndex && m_animator != null)
        {
            m_animator.SetTrigger(right ? "TransitionRight" : "TransitionLeft");
        }
    }
}
