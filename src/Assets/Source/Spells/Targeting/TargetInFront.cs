/*
 * Shared test for whether a target lies on the Facing side of ReferencePoint; callers set both
 * fields on the cached instance before passing Predicate, which is built once.
 */
using System;
using UnityEngine;

public sealed class TargetInFront
{
	public float ReferencePoint;
	public float Facing;

	private static TargetInFront s_cachedInstance = new TargetInFront();
	public static TargetInFront CachedInstance { get { return s_cachedInstance; } }

	private Predicate<ISpellTarget> m_targetInFrontPredicateCached;
	public Predicate<ISpellTarget> Predicate { get { return m_targetInFrontPredicateCached; } }

	public TargetInFront()
	{
		m_targetInFrontPredicateCached = new Predicate<ISpellTarget>(InFront);
	}
	
	public bool InFront(ISpellTarget target)
	{
		return InFrontCalculation(target, ReferencePoint, Facing);
	}
	
	private static bool InFrontCalculation(ISpellTarget target, float referencePoint, float facing)
	{
		// With ReferencePoint 5 and Facing 1, a target at 7 gives 2 > 0 and is in front, while one
		// at exactly 5 never is.
		bool result = (target.RoomPosition - referencePoint) * facing > 0;
        return result;
	}
}
