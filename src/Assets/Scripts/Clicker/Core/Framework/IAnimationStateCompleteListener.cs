using UnityEngine;

/// <summary>
/// Told when an animator state it listens to has finished.
/// </summary>
public interface IAnimationStateCompleteListener
{
    void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
}
