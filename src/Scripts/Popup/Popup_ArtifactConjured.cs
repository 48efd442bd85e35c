/*
 * Shows the most recently purchased artifact in a popup that moves through three states as its
 * animator runs. The first completed animation makes it claimable. After that, back or any further
 * completed animation closes it.
 */
using UnityEngine;

public class ArtifactConjuredPopup : Popup, IAnimationStateCompleteListener
{
    [SerializeField]
    private Animator m_animator;

    [SerializeField]
    private ArtifactItemView m_artifactView;

    private enum AnimState
    {
        Opening,
        ReadyToClaim,
        Closing
    }
    private AnimState m_animState;

    protected override void Awake()
    {
        m_animState = AnimState.Opening;
        m_animator.SetBool("NewConjure", true);

        Artifact artifact = ManagerCollection.Get<ArtifactManager>().MostRecentPurchase;
        if(artifact != null)
        {
            m_artifactView.Initialize(artifact);
        }

        base.Awake();
    }

    #region IAnimationStateCompleteListener

    /// <summary>
    /// The first completion only marks the popup claimable. Later completions switch to Closing and
    /// go to the base Popup handler.
    /// </summary>
    public override void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(m_animState == AnimState.Opening)
        {
            m_animState = AnimState.ReadyToClaim;
            return;
        }

        m_animState = AnimState.Closing;
        base.OnAnimationComplete(animator, stateInfo, layerIndex);
    }

    #endregion IAnimationStateCompleteListener

    #region Popup

    public override bool BackPressed()
    {
        if(m_animState == AnimState.ReadyToClaim)
        {
            m_animState = AnimState.Closing;
            Close();
        }
        // This returns true even when nothing happens, so back does nothing while the popup is
        // opening or closing.
        return true;
    }

    #endregion Popup
}
