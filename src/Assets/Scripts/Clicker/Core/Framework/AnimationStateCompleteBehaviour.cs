using UnityEngine;

/// <summary>
/// Sits on an animator state and tells the listeners on the animator's object when the state has finished.
/// </summary>
public class AnimationStateCompleteBehaviour : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        IAnimationStateCompleteListener[] listeners = animator.GetComponents<IAnimationStateCompleteListener>();
        for (int i = 0; i < listeners.Length; i++)
        {
            listeners[i].OnAnimationComplete(animator, stateInfo, layerIndex);
        }
    }
}
