using System.Collections;
using MelriLor.Analytics;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display the number of analytics events happed in the past hour.
/// </summary>
[RequireComponent(typeof(Text))]
public class AnalyticsEventsCounter : MonoBehaviour
{
	/// <summary>
	/// The text link to robe on
	/// </summary>
	private Text m_text;

	/// <summary>
	/// Tweaking frequency
	/// </summary>
    [SerializeField]
	private float m_updateFrequency = 0.5f;

	/// <summary>
	/// Grab some components
	/// </summary>
	private void Awake()
	{
		m_text = GetComponent<Text>();
	}

	/// <summary>
	/// When enabled
	/// </summary>
	private void OnEnable()
	{
		// Started here and stopped in OnDisable, so each time the component is enabled exactly one
		// polling loop runs.
		StartCoroutine(UpdateCountCoroutine());
	}

	/// <summary>
	/// When disabled
	/// </summary>
	private void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Update the display
	/// </summary>
	/// <returns>Iterator</returns>
	private IEnumerator UpdateCountCoroutine()
	{
		while (true)
		{
			m_text.text = string.Format("AE: {0}", Analytics.Instance.EventCountPastHour);
			// WaitForSeconds runs on scaled time, so the count refreshes every 0.5 s by default
			// and freezes while Time.timeScale is 0.
			yield return new WaitForSeconds(m_updateFrequency);
		}
	}
}
