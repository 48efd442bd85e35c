/*
 * Drives a wheel that spins and stops on one of eight 45-degree slots chosen for a 2x, 3x or 4x
 * multiplier. SpinWheelSequence is a coroutine with three phases: it accelerates the wheel, runs
 * whole revolutions at a fixed speed, then eases onto the target slot along a curve and sets the
 * matching glow flag on the Animator. All motion goes through m_rotation. IncreaseRotation
 * advances it, and UpdateRotation writes it to the wheel transform, firing a Tick trigger whenever
 * the slot under the ticker changes. The last chosen slot is kept in a static field, so a newly
 * started wheel opens where the previous one stopped.
 */
using UnityEngine;
using System.Collections;
using DBDefinitions;

public class IVIWheelAnimationController : MonoBehaviour
{
	private const int TOTAL_SLOTS = 8;
	private const float SLOT_DEGREES = 45f;

	[SerializeField]
	private Transform m_wheel = null;

	private Animator m_wheelAnimator;
	
	[SerializeField]
	private int m_minRotations = 2;
	[SerializeField]
	private int m_maxRotations = 4;

	[SerializeField]
	private float m_accelerationTime = 1f;
	[SerializeField]
	private float m_maxSpeed = 100f;

	[SerializeField]
	private float m_slowDownSegments = 2f;

	[SerializeField]
	private AnimationCurve m_slowdownCurve = null;
	[SerializeField]
	private float m_slowdownTime = 0f;

	private float m_rotation = 0f;
	private int m_completedRevolutions = 0;
	private int m_currentTickerFocus = 0;

	/// <summary>
	/// Slots are indices 0 to 7, and slot n sits at n * 45 degrees. GetSlot picks at random among a
	/// multiplier's own slots: even slots give 2x, slots 1, 3 and 5 give 3x, and slot 7 gives 4x.
	/// </summary>
	private int[] m_2xMultiplierSlots = new int[] {0, 2, 4, 6};

	private int[] m_3xMultiplierSlots = new int[] {1, 3, 5};

	private int m_4xMultiplierSlot = 7;

	/// <summary>
	/// True only while a spin runs, so placing the wheel in Start or after it stops fires no Tick.
	/// </summary>
	private bool m_updateTicker = false;


	private Quaternion m_quaternion = Quaternion.identity;
	private Vector3 m_rotationEuler = Vector3.zero;

	// Use this for initialization
	void Start ()
	{
		m_wheelAnimator = GetComponent<Animator>();

		// The slot is static and shared by every instance; on the first Start it is seeded from
		// the current raw multiplier bonus.
		if (s_lastSlot == -1)
		{
			s_lastSlot = GetSlot(ManagerCollection.Get<SuperChargerManager>().RawMultiplierBonus);
		}
		m_quaternion = m_wheel.localRotation;
		m_rotationEuler = m_quaternion.eulerAngles;
		m_rotation = m_rotationEuler.z;
		// Subtracting 360 shows the same angle as the slot itself; for example, slot 3 gives 135 -
		// 360 = -225.
		m_rotation = CalculateSpinEndRotation(s_lastSlot) - (2 * 180f);
		UpdateRotation();
	}

	private float CalculateSpinEndRotation(int targetSlot)
	{
		float endRotation = SLOT_DEGREES * targetSlot;
		return endRotation;
	}

	[ContextMenu("Spin2")]
	void Spin2()
	{
		StartCoroutine(SpinWheelSequence(2));
	}
	[ContextMenu("Spin3")]
	void Spin3()
	{
		StartCoroutine(SpinWheelSequence(3));
	}
	[ContextMenu("Spin4")]
	void Spin4()
	{
		StartCoroutine(SpinWheelSequence(4));
	}

	/// <summary>
	/// Any multiplier other than 2, 3 or 4 falls through to slot 0.
	/// </summary>
	private int GetSlot(int multiplier)
	{
		int targetSlot = 0;
		switch (multiplier)
		{
			case 2: targetSlot = m_2xMultiplierSlots[Random.Range(0, m_2xMultiplierSlots.Length)];
					break;
			case 3: targetSlot = m_3xMultiplierSlots[Random.Range(0, m_3xMultiplierSlots.Length)];
					break;
			case 4: targetSlot = m_4xMultiplierSlot;
					break;
			default:
					break;

		}
		return targetSlot;
	}

	private static int s_lastSlot = -1;

	public IEnumerator SpinWheelSequence(int targetMultiplier)
	{
		// Reset
		ClearGlows();
		m_wheelAnimator.ResetTrigger("SpinWheel");
		m_wheelAnimator.ResetTrigger("StopWheel");

		int endSlot = GetSlot(targetMultiplier);

		s_lastSlot = endSlot;
		float endRotation = CalculateSpinEndRotation(endSlot);

		// Random.Range on ints excludes its upper bound, so with 2 and 4 this gives 3 to 5
		// revolutions, counted by IncreaseRotation.
		int desiredRotations = Random.Range(m_minRotations, m_maxRotations + 1) + 1;
		m_completedRevolutions = 0;

		m_currentTickerFocus = 0;
		m_updateTicker = true;

		float currentSpeed = 0;
		float elapsed = 0;
		bool accelerating = true;

		m_wheelAnimator.SetTrigger("SpinWheel");
		while (m_completedRevolutions < desiredRotations)
		{
			elapsed += Time.deltaTime;

			if (accelerating == true)
			{
				if (elapsed >= m_accelerationTime)
				{
					currentSpeed = m_maxSpeed;
					accelerating = false;
				}
				else
				{
					// The ramp is linear: with a 1 s acceleration time and a max of 100, half a
					// second in gives 50 degrees per second. Whatever speed is reached here stays
					// fixed for the rest of the spin.
					currentSpeed = Mathf.Lerp(0, m_maxSpeed, elapsed / m_accelerationTime);
				}
			}

			IncreaseRotation(currentSpeed * Time.deltaTime, true);

			yield return 0; 
		}

		// After clamping, m_rotation lies in [0, 360). Shifting it down one turn keeps the same
		// angle but lets the unclamped run below climb straight to a target above 360.
		m_rotation -= 360f;

		// Example: slot 3 gives 135, which is raised to 495; with two slowdown segments the curve
		// phase starts at 495 - 90 = 405.
		while (endRotation < 360f)
		{
			endRotation += 360f;
		}

		float slowDownStart = endRotation - (SLOT_DEGREES * m_slowDownSegments);

		if (slowDownStart <= 0.01f)
		{
			slowDownStart += 360f;
		}

		while (m_rotation < slowDownStart)
		{
			IncreaseRotation(currentSpeed * Time.deltaTime, false);
			yield return 0; 
		}

		float startValue = m_rotation;
		elapsed = 0;

		while (elapsed < m_slowdownTime)
		{
			elapsed += Time.deltaTime;
			
			float percentage = elapsed / m_slowdownTime;
			float value = m_slowdownCurve.Evaluate(percentage);
			
			// The curve output maps 0 to the rotation at the start of the slowdown and 1 to the
			// slot's end rotation.
			m_rotation = startValue + ((endRotation - startValue) * value);

			// Within half a slot (22.5 degrees) of the end the ticker is switched off, so no Tick
			// fires while the wheel settles.
			if (m_rotation > endRotation - (SLOT_DEGREES / 2))
			{
				m_updateTicker = false;
			}

			UpdateRotation();

			yield return 0;
		}

		m_wheelAnimator.SetTrigger("StopWheel");

		switch (targetMultiplier)
		{
			case 2: m_wheelAnimator.SetBool("Glow2x", true);
					break;
			case 3: m_wheelAnimator.SetBool("Glow3x", true);
					break;
			case 4: m_wheelAnimator.SetBool("Glow4x", true);
					break;
			default:
					break;
		}
	}

	private void IncreaseRotation(float rotation, bool doClamp)
	{
		m_rotation += rotation;

		// Each wrap past 360 counts one revolution and brings the angle back into [0, 360). The
		// later phases pass false, so they can run past 360.
		if (doClamp && m_rotation >= 360f)
		{
			m_completedRevolutions++;
			m_rotation -= 360f;
		}

		UpdateRotation();
	}

	private void UpdateRotation()
	{
		m_rotationEuler.z = m_rotation;
		m_quaternion.eulerAngles = m_rotationEuler;

		m_wheel.localRotation = m_quaternion;

		if (m_updateTicker)
		{
			int lastFocus = m_currentTickerFocus;
			// Example: at 30 degrees, (30 + 15.75) / 45 = 1.02, which floors to focus 1; any
			// change from the previous focus fires one Tick.
			m_currentTickerFocus = Mathf.FloorToInt((m_rotation + 15.75f) / SLOT_DEGREES);
			
			if (m_currentTickerFocus != lastFocus)
			{
				m_wheelAnimator.SetTrigger("Tick");
			}
		}
	}

	public void ClearGlows()
	{
		m_wheelAnimator.SetBool("Glow2x", false);
		m_wheelAnimator.SetBool("Glow3x", false);
		m_wheelAnimator.SetBool("Glow4x", false);
	}
}
