/*
 * Shows a room generator's cycle countdown, fill bar and output text. When the interval drops
 * below the threshold, the room is in super speed: a super-speed indicator replaces the countdown,
 * the bar stays full, and output is shown per second rather than per cycle. Refresh rebuilds the
 * output text and caches the interval. Update calls Refresh whenever the interval changes, and
 * rewrites the countdown only when its whole-second value changes. Initialise supplies the
 * generator, and OnEnable refreshes again after reactivation.
 */
using UnityEngine;
using UnityEngine.UI;
using Clicker.Core;
using MelriLor;
using MelriLor.Localisation;

public class RoomUITimer : MonoBehaviour
{
	/// <summary>
	/// Intervals below this value count as super speed.
	/// </summary>
	const double SUPER_SPEED_THRESHOLD = 0.5;

	[SerializeField] private Text m_goldOutput;
	[SerializeField] private Text m_timer;
	[SerializeField] private Image m_timerSlider;
	[SerializeField] private GameObject m_timerSuperSpeed;

	private CurrencyGenerator m_generator;
	private bool m_wasSuperSpeed = false;

	double m_lastKnownInterval = -1.0;
	int m_lastSeconds = -1;

	public bool IsSuperSpeed
	{
		get
		{
            // Without a generator, this records a custom Crashlytics exception naming the most
            // recent spell effect and reports no super speed.
            if(m_generator == null && !string.IsNullOrEmpty(OngoingEffect.MostRecentSpellEffectId))
            {
                Fabric.Crashlytics.Crashlytics.RecordCustomException("MissingGenerator", "Caused by removing spell: " + OngoingEffect.MostRecentSpellEffectId, new System.Diagnostics.StackTrace());
                return false;
            }
            else
            {
                return m_generator.CurrentInterval < SUPER_SPEED_THRESHOLD;
            }
		}
    }

	public void Initialise( CurrencyGenerator generator )
	{
		m_generator = generator;

		// Resetting the cache makes the next Update call Refresh.
		m_lastKnownInterval = -1.0;
	}

	public void EnableUI( bool enable )
	{
		gameObject.SetActive( enable );
	}

	public void Refresh()
	{
        if (!IsValid())
        {
            return;
        }

		// The indicator and countdown swap only when the mode actually changes.
		if( m_wasSuperSpeed != IsSuperSpeed )
		{
			m_timerSuperSpeed.SetActive( IsSuperSpeed );
			m_timer.gameObject.SetActive( !IsSuperSpeed );
			m_wasSuperSpeed = IsSuperSpeed;
		}

		if( IsSuperSpeed )
		{
			m_timerSlider.fillAmount = 1.0f;

			double multipliedOutput = m_generator.CalculateMultipliedOutputPerSecond( MultiplierTypes.AllOnline );
			string outputStr = multipliedOutput.CurrencyToString(0, true, false);
			m_goldOutput.text = MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.TranslateWithParameter("PER_SECOND", outputStr);
		}
		else
		{
			double multipliedOutput = m_generator.CalculateMultipliedOutput( MultiplierTypes.AllOnline );
			m_goldOutput.text = multipliedOutput.CurrencyToString( 0, true, false );
		}
		// Caching the interval before calling Update keeps Update from calling Refresh again.
		m_lastKnownInterval = m_generator.CurrentInterval;

		// Calling Update here brings the countdown and fill bar up to date at once.
		Update();
	}

	/// <summary>
	/// Each missing generator or widget reference is reported to Crashlytics and stops the refresh.
	/// </summary>
	private bool IsValid()
    {
		if (m_generator == null) {
			Fabric.Crashlytics.Crashlytics.RecordCustomException("RoomUITimerRefreshException", "m_timerSlider was null. Caused by removing spell: " + OngoingEffect.MostRecentSpellEffectId, new System.Diagnostics.StackTrace(true));
			return false;
		}
        if (m_timerSuperSpeed == null)
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("RoomUITimerRefreshException", "m_timerSuperSpeed was null. Caused by removing spell: " + OngoingEffect.MostRecentSpellEffectId, new System.Diagnostics.StackTrace(true));
            return false;
        }
        if (m_timer == null)
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("RoomUITimerRefreshException", "m_timer was null. Caused by removing spell: " + OngoingEffect.MostRecentSpellEffectId, new System.Diagnostics.StackTrace(true));
            return false;
        }
        if (m_timerSlider == null)
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("RoomUITimerRefreshException", "m_timerSlider was null. Caused by removing spell: " + OngoingEffect.MostRecentSpellEffectId, new System.Diagnostics.StackTrace(true));
            return false;
        }
        if (m_goldOutput == null)
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("RoomUITimerRefreshException", "m_goldOutput was null. Caused by removing spell: " + OngoingEffect.MostRecentSpellEffectId, new System.Diagnostics.StackTrace(true));
            return false;
        }
        return true;
    }

	private void OnEnable()
	{
		if( m_generator != null )
		{
			// Resetting the last seconds forces the countdown text to be rewritten after
			// reactivation.
			m_lastSeconds = -1;
			Refresh();
		}
	}
	
	private void Update()
	{
		if( m_generator == null )
		{
			return;
		}
		//if our interval has changed, refresh gold output
		if( MathsUtils.Approximately( m_lastKnownInterval, m_generator.CurrentInterval ) == false )
		{
			Refresh();
		}

		if( IsSuperSpeed == false )
		{
			double timeRemaining = m_generator.CurrentInterval - m_generator.AccumulatedTime;
			// Floor plus one rounds partial seconds up, so 2.3 seconds remaining shows 3 and 0.0
			// shows 1.
			int seconds = (int)System.Math.Floor( timeRemaining ) + 1;
			if( seconds != m_lastSeconds )
			{
				m_timer.text = seconds.TimeToString(0);
				m_lastSeconds = seconds;
			}
			// The bar fills with the fraction of the current interval already elapsed.
			m_timerSlider.fillAmount = (float)m_generator.ElapsedIntervalPercentage;
		}
	}
}
