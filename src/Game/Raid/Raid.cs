/*
 * Impact effect that stores its raid environment index and, when its animation completes, passes
 * itself to RaidManager's OnProjectileImpactRemoved if any handler is attached.
 */
using Clicker.Core;
using UnityEngine;

public class RaidProjectileImpact : MonoBehaviour, IAnimationStateCompleteListener
{
    int m_raidEnvironmentIndex;

    public int EnvironmentIndex { get { return m_raidEnvironmentIndex; } }

    public void Initialise(int raidEnvironment)
    {
        m_raidEnvironmentIndex = raidEnvironment;
    }

    #region IAnimationStateCompleteListener
    public void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (ManagerCollection.Get<RaidManager>().OnProjectileImpactRemoved != null)
        {
            ManagerCollection.Get<RaidManager>().OnProjectileImpactRemoved(this);
        }
    }
    #endregion
}
