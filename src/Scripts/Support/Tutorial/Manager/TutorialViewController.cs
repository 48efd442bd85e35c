/*
 * Drives the tutorial's on-screen pieces (popup, darkening overlay and pointing finger) through
 * the references passed to SetViews. Every other call dereferences m_views, so SetViews must run
 * first. The class also limits input. OverrideInteraction lets only the target's hit areas through
 * and turns off scrolling in the target's parent scroll views and in the environment.
 * ResetOverrides undoes all of this and clears the back-button permission.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialViewController
{
	TutorialViewReferences m_views;

	bool m_isBackButtonAllowed = false;
	bool m_areOverridesActive = false;
	
	public bool IsBackButtonAllowed => m_isBackButtonAllowed;
	public bool AreOverridesActive => m_areOverridesActive;
	

	public void SetViews(TutorialViewReferences views)
	{
		m_views = views;
	}

	public bool BackPressed()
	{
		// When the popup is not active, the press is not consumed here and false is returned.
		if (m_views.Popup.isActiveAndEnabled)
		{
			return m_views.Popup.BackPressed();
		}
		return false;
	}

	public void ShowPopup()
	{
		if (!m_views.Popup.Open)
		{
			m_views.Popup.Show();
		}
	}

	public void HidePopup()
	{
		m_views.Popup.Hide();
	}

	public void Darkenate(string targetId, string targetId2 = null)
	{
		m_views.Darkenator.Show(targetId, targetId2);
	}

	public void HideDarkenator()
	{
		m_views.Darkenator.Hide();
	}

	public void OverrideInteraction(string targetId)
	{
		TutorialVisualTarget target = TutorialTargets.GetTarget(targetId);
		if (target == null)
		{
			DKCLog.Error("TutorialViewController.OverrideInteraction: Could not find tutorial visual target! Target id: " +
			             targetId);
			return;
		}
		
		// Allow all the hit areas
		HitArea[] hitAreas = target.GetComponentsInChildren<HitArea>();
		for (int i = 0; i < hitAreas.Length; i++)
		{
			HitAreaRegistry.Instance.RegisterOverrideHitArea(hitAreas[i]);
		}

		// Disable scrolling in the target's parents
		DisableTypeInParent<SproingyScrollRect>(target.gameObject);
		DisableTypeInParent<ScrollRect>(target.gameObject);

		// Override this one specifically
		SingletonInstance<EnvironmentManager>.Instance.ScrollRect.enabled = true;
		SingletonInstance<EnvironmentManager>.Instance.SetScrollEnabled(false);

		m_areOverridesActive = true;
	}
	
	public void ResetOverrides()
	{
		RestoreDisabledElements();

		SingletonInstance<EnvironmentManager>.Instance.SetScrollEnabled(true);
		
		HitAreaRegistry.Instance.ClearOverrides();
		m_areOverridesActive = false;
		// The back-button permission is cleared as well, so a later step must call
		// SetBackButtonOverride again to allow it.
		m_isBackButtonAllowed = false;
	}

	public void SetBackButtonOverride(bool isBackButtonAllowed)
	{
		m_isBackButtonAllowed = isBackButtonAllowed;
	}

	List<MonoBehaviour> m_disabledElements = new List<MonoBehaviour>();
	
	/// <summary>
	/// Disables the nearest T on the target or its parents and records it only if it was enabled.
	/// RestoreDisabledElements then re-enables just the components this class switched off.
	/// </summary>
	void DisableTypeInParent<T>(GameObject target) where T : MonoBehaviour
	{
		T element = target.GetComponentInParent<T>();
		if (element != null)
		{
			if (element.enabled)
			{
				element.enabled = false;
				m_disabledElements.Add(element);
			}
		}
	}

	void RestoreDisabledElements()
	{
		for (int i = 0; i < m_disabledElements.Count; i++)
		{
			// Skips entries whose objects were destroyed after they were disabled, since destroyed
			// Unity objects compare equal to null.
			if (m_disabledElements[i] != null)
			{
				m_disabledElements[i].enabled = true;
			}
		}
		m_disabledElements.Clear();
	}

	public void Finger(FingerDirection direction, string targetId)
	{
		m_views.Finger.Show(direction, targetId);
	}

	public void HideFinger()
	{
		m_views.Finger.Hide();
	}
}
