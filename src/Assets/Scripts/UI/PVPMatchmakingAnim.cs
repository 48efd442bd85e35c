/*
 * Records when its animation state finishes so callers can poll IsComplete, and lets callers
 * change the animator's playback speed.
 */
using UnityEngine;

public class PVPMatchmakingAnim : MonoBehaviour, IAnimationStateCompleteListener
{
    [SerializeField]
    Animator m_animator;

    bool m_isComplete;

    public bool IsComplete 
    {
        get { return m_isComplete; } 
    }

    public void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_isComplete = true;
    }

    public void SetSpeed(float speed)
    {
        m_animator.speed = speed;
    }
}
