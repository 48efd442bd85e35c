/*
 * Holds inspector settings for a projectile's motion and animation. At Awake it reuses the
 * object's CharacterBounds and offsetter components, or adds them when missing, with
 * ProjectileSpriteOffsetter as the default offsetter.
 */
using UnityEngine;

public class ProjectileVisualComponents : CharacterVisualComponents
{
	public enum MovementType
	{
		Horizontal,
		Static,
		Other
	}

	public enum PlayAnimType
	{
		DestroyOnHit,
		PlayFull
	}

	[SerializeField]
	private MovementType m_movementType;

	[SerializeField]
	private bool m_hasWindUpAnimation;

	[SerializeField]
	private bool m_playInMeleeRange;

	[SerializeField]
	private bool m_hideInMidRange;

	[SerializeField]
	private PlayAnimType m_playType;

	public MovementType MoveType => m_movementType;

	public PlayAnimType PlayType => m_playType;

	public bool HasWindUpAnimation => m_hasWindUpAnimation;

	public bool PlayInMeleeRange => m_playInMeleeRange;

	public bool HideInMidRange => m_hideInMidRange;

	protected override void Awake()
	{
		base.gameObject.GetReference(ref m_bounds, false);
		if (m_bounds == null)
		{
			m_bounds = base.gameObject.AddComponent<CharacterBounds>();
		}
		base.gameObject.GetReference(ref m_offsetter, false);
		if (m_offsetter == null)
		{
			// The projectile offsetter reorders all child sprites of the projectile together.
			m_offsetter = base.gameObject.AddComponent<ProjectileSpriteOffsetter>();
		}
	}
}
