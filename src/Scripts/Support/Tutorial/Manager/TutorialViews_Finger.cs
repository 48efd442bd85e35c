/*
 * Places a pointing finger at a registered target. It starts from the target's centre and shifts
 * vertically by two thirds of half the target's height, and it turns the finger 180 degrees for
 * PointUp.
 */
using UnityEngine;


public class TutorialFinger : ATutorialView
{
	[SerializeField]
	RectTransform m_fingerPositioner;
	[SerializeField]
	RectTransform m_fingerRotator;

	public void Show(FingerDirection direction, string targetId)
	{
		gameObject.SetActive(true);
		
		GetTargetRect(targetId, out Vector2 pos, out Vector2 size);
		
		Vector2 origin = pos + (size * 0.5f);

		// Example: a target 300 high gives an offset of about 100, so PointDown places the finger
		// about 100 above the centre.
		Vector2 offset = (size * 0.5f * 0.6667f);
		
		// Any other direction leaves the finger's rotation and position as they were.
		switch (direction)
		{
		case FingerDirection.PointDown:
			m_fingerRotator.rotation = Quaternion.identity;
			m_fingerPositioner.anchoredPosition = origin + new Vector2(0, offset.y);
			break;
		case FingerDirection.PointUp:
			m_fingerRotator.rotation = Quaternion.Euler(0,0,180);
			m_fingerPositioner.anchoredPosition = origin - new Vector2(0, offset.y);
			break;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
