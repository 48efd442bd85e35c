/*
 * Shows a dark overlay with up to two cut-out holes. Each hole sits over a registered target's
 * rect, grown by m_borderPadding on every side. The second hole is shown only when a second target
 * id is given and is hidden otherwise.
 */
using System;
using UnityEngine;


public class TutorialDarkenator : ATutorialView
{
	[SerializeField]
	RectTransform m_darkenatorHole;
	[SerializeField]
	RectTransform m_darkenatorHole2;
	[SerializeField]
	float m_borderPadding = 50f;

	public void Show(string targetId, string targetId2 = null)
	{
		gameObject.SetActive(true);
		GetTargetRect(targetId, out Vector2 pos, out Vector2 size);
		
		// Example: with padding 50, a target at (200, 300) sized (400, 150) gets a hole at (150,
		// 250) sized (500, 250).
		pos.x -= m_borderPadding;
		pos.y -= m_borderPadding;	
		
		size.x += m_borderPadding * 2.0f;
		size.y += m_borderPadding * 2.0f;

		m_darkenatorHole.anchoredPosition = pos;
		m_darkenatorHole.sizeDelta = size;
		if (!String.IsNullOrEmpty(targetId2))
		{
			m_darkenatorHole2.Show();
			GetTargetRect(targetId2, out pos, out size);
		
			pos.x -= m_borderPadding;
			pos.y -= m_borderPadding;	
		
			size.x += m_borderPadding * 2.0f;
			size.y += m_borderPadding * 2.0f;

			m_darkenatorHole2.anchoredPosition = pos;
			m_darkenatorHole2.sizeDelta = size;
		}
		else
		{
			m_darkenatorHole2.Hide();
		}
		
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
