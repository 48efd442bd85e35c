/*
 * Marks a UI object as a tutorial target. While it is active and enabled with a non-empty id, it
 * is registered under that id, and SetTargetId re-registers it under a new id.
 */
using UnityEngine;


public class TutorialVisualTarget : MonoBehaviour
{
	[SerializeField]
	string m_targetId = string.Empty;

	public string TargetId => m_targetId;
    
    public void SetTargetId(string targetId)
    {
        // Removes the entry under the old id first, so the registry does not keep this object
        // under a stale id.
        TutorialTargets.RemoveTarget(this);
        m_targetId = targetId;
        
        if (isActiveAndEnabled)
        {
            AddToTargets();
        }
    }

	void OnEnable()
	{
		if (!string.IsNullOrEmpty(m_targetId))
		{
			AddToTargets();
		}
	}

	void OnDisable()
	{
		if (!string.IsNullOrEmpty(m_targetId))
		{
			TutorialTargets.RemoveTarget(this);
		}
	}

	void AddToTargets()
	{
		TutorialTargets.AddTarget(this);
	}
}
