using UnityEngine;

/// <summary>
/// A class for the Badge object that spawns onto buttons/icons/etc reminding the user for a certain reason (new, has unread, etc)
/// </summary>
public class Badge : MonoBehaviour
{
    /// <summary>
    /// Position of the exclamation point
    /// </summary>
    Vector3 m_originalPosition;

    /// <summary>
    /// Should this badge "bounce" for attention grabbing?
    /// </summary>
    [SerializeField]
	private bool m_animate = true;

	/// <summary>
	/// Like on the button icon 
	/// </summary>
	private int m_animationImportance = 2;

	/// <summary>
	/// The animation speed
	/// </summary>
	public int AnimationImportance
	{
		get { return m_animationImportance; }
		set { m_animationImportance = value; }
    }

    /// <summary>
    /// Is animation currently enabled for the badge
    /// </summary>
    public bool AnimationEnabled
    {
        // Bouncing needs both the serialized flag and an importance above zero. A value of 0 or
        // less turns it off.
        get { return m_animate && m_animationImportance > 0; }
    }

    /// <summary>
    /// Setup the component
    /// </summary>
    public void Start()
    {
        // Update adds its offsets to this position, so the bounce stays around where the badge was
        // placed.
        m_originalPosition = transform.localPosition;
        // This is evaluated only once. Changing AnimationImportance after Start does not switch
        // Update on or off.
        enabled = m_animate && m_animationImportance > 0;
	}

    /// <summary>
    /// Moves the exclamation point in an up and down motion for attention
    /// </summary>
    public void Update()
    {
        // The value is likely to be between 1 and 3.
        float importance = Mathf.Clamp(m_animationImportance, 0.1f, 10.0f);

        // Calculate bounce
        float yOffset = 6.0f; // how far the bounces reach
        float yBase = -1.0f; // bounces offset
        float bounceSpeed = (importance * 0.4f) + 3; // Speed of the bounce
        // |sin| stays in 0..1, so yPos runs from -1 to 4. At importance 2 the speed is 2*0.4+3 =
        // 3.8.
        float yPos = Mathf.Abs(Mathf.Sin(Time.time * bounceSpeed)) * (yOffset + yBase) + yBase;
        float sineWave = (importance * 0.1f);
        // At importance 2 the sway is ±0.2 around 2*2*0.01 = 0.04.
        float xPos = Mathf.Cos(Time.time * bounceSpeed) * sineWave + importance * importance * 0.01f;
        transform.localPosition = m_originalPosition + new Vector3(xPos, yPos, 0);
    }
}
