/*
 * When an animator state exits, tells the SpellVisual on the animator's parent object that its
 * animation has finished.
 */
using UnityEngine;

public class SpellAnimationComplete : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		SpellVisual component = animator.transform.parent.GetComponent<SpellVisual>();
		if (component != null)
		{
			component.OnSpellAnimationFinished();
		}
	}
}
