/*
 * Animator state behaviour that sets on_revealed once the state's normalized time reaches 1 and
 * clears it when the state exits.
 */
using UnityEngine;

public class ChestRevealAnimationBehaviour : StateMachineBehaviour
{
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime >= 1)
        {
            animator.SetBool("on_revealed", true);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("on_revealed", false);
    }
}
