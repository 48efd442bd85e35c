/*
 * Fits the camera to the screen and ties its vertical position to a scroll rect. On Awake,
 * FixScale picks a field of view and drag sensitivity from the aspect ratio, and the scroll and
 * camera are reset to the top. Each scroll change then maps the normalized scroll value onto a Y
 * range. That range is inset at both ends by a margin: the gap between the view extents at the
 * current field of view and at 60 degrees, measured at the camera's adjusted depth.
 */
using System;
using UnityEngine;



public class CameraScroll : SingletonInstance<CameraScroll>
{
	const float MIN_ASPECT = 0.5625f;
	const float MAX_ASPECT = 0.75f;

	const float MAX_FOV = 60.0f;
	const float MIN_FOV = 46.75f;

	const float MIN_SCROLL_SENSITIVITY = 0.441f;
	const float MAX_SCROLL_SENSITIVITY = 0.483f;

	[SerializeField]
	private Camera m_camera;
	[SerializeField]
	private SproingyScrollRect m_scrollRect;

	[SerializeField]
	private float m_minOffset;
	[SerializeField]
	private float m_maxOffset;
	[SerializeField]
	private float m_distanceOffset;

	/// <summary>
	/// FixScale runs first so that the field of view is already set before any later scroll margin
	/// is computed from it.
	/// </summary>
	void Awake()
	{
		FixScale();

		m_scrollRect.verticalNormalizedPosition = 1;
		var position = m_camera.transform.position;
		// World Y is set to the raw m_minOffset, without the margin that OnScrollValueChanged
		// adds.
		m_camera.transform.position = new Vector3(position.x, m_minOffset, position.z);
	}

	void FixScale()
	{
		// Rounding to two decimals means 1080x1920 gives exactly 0.56 (not 0.5625), so i is
		// slightly negative there.
		float ratio = (float)Math.Round((double)((float)Screen.width / (float)Screen.height), 2);
		float t = (MAX_ASPECT - MIN_ASPECT);
		float i = (ratio - MIN_ASPECT) / t;

		// Mathf.Lerp clamps i to 0–1, so aspects outside 0.5625–0.75 get the end values. At i=0
		// the FOV is 60. At i=1 it is floor(46.75)=46. At a ratio of 0.66, i≈0.52 and the FOV is
		// floor(53.1)=53.
		m_camera.fieldOfView = Mathf.Floor(Mathf.Lerp(MAX_FOV, MIN_FOV, i));
		m_scrollRect.dragSensitivity = Mathf.Lerp(MIN_SCROLL_SENSITIVITY, MAX_SCROLL_SENSITIVITY, i);
	}

	public void OnScrollValueChanged(Vector2 scrollValue)
	{
		float l = (m_camera.transform.position.z - m_distanceOffset);
		// b and c are half-heights of the view at depth l for a 30° half-angle and for the actual
		// half-FOV. With a FOV of 60 they are equal, so ss is 0.
		float b = Mathf.Abs(Mathf.Tan(30 * Mathf.Deg2Rad) * (l)); 
		float c = Mathf.Abs(Mathf.Tan(m_camera.fieldOfView * 0.5F * Mathf.Deg2Rad) * (l));
		float ss = Math.Abs(c - b);

		// Scroll y=1 gives m_minOffset+ss and y=0 gives m_maxOffset−ss. LerpUnclamped lets elastic
		// overscroll move the camera past these ends.
		float ypos = Mathf.LerpUnclamped((m_minOffset + ss), (m_maxOffset - ss), (1f - scrollValue.y));
		Vector3 position = m_camera.transform.localPosition;
		position.y = ypos;
		m_camera.transform.localPosition = position;

	}

	public void EnableScrolling()
	{
		m_scrollRect.vertical = true;
	}

	public void DisableScrolling()
	{
		m_scrollRect.vertical = false;
	}

	/// <summary>
	/// Returns the endpoint used at scroll value 1, with the same margin computed in
	/// OnScrollValueChanged.
	/// </summary>
	public float MaxYOffset()
	{
		float l = (m_camera.transform.position.z - m_distanceOffset);
		float b = Mathf.Abs(Mathf.Tan(30 * Mathf.Deg2Rad) * (l));
		float c = Mathf.Abs(Mathf.Tan(m_camera.fieldOfView * 0.5F * Mathf.Deg2Rad) * (l));
		float ss = Math.Abs(c - b);

		return (m_minOffset + ss);
	}
	
	/// <summary>
	/// Returns the endpoint used at scroll value 0.
	/// </summary>
	public float MinYOffset()
	{
		float l = (m_camera.transform.position.z - m_distanceOffset);
		float b = Mathf.Abs(Mathf.Tan(30 * Mathf.Deg2Rad) * (l));
		float c = Mathf.Abs(Mathf.Tan(m_camera.fieldOfView * 0.5F * Mathf.Deg2Rad) * (l));
		float ss = Math.Abs(c - b);
		
		return (m_maxOffset - ss);
	}
}
