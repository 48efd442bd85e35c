using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Need a non-anonymous comparer due to the way Mono handles delegates.
// So, make it work as a singleton to avoid the perennial AOT problem.
public sealed class CloserComparer : IComparer<ISpellTarget>
{
    public float ReferencePoint;
    private static CloserComparer s_cachedInstance = new CloserComparer();
    public static CloserComparer CachedInstance { get { return s_cachedInstance; } }
    public CloserComparer() { }

    /// <summary>
    /// Set ReferencePoint before sorting. The instance is shared, so only one sort can use it at a
    /// time.
    /// </summary>
    public int Compare(ISpellTarget a, ISpellTarget b)
    {
        return Closer(a, b, ReferencePoint);
    }

    private static int Closer(ISpellTarget a, ISpellTarget b, float referencePoint)
    {
        float aDistance = Mathf.Abs(a.RoomPosition - referencePoint);
        float bDistance = Mathf.Abs(b.RoomPosition - referencePoint);
        // Distances are scaled by 10000 before truncating: 0.1 against 0.25 gives -1500.
        // Differences under 0.0001 compare equal.
        return (int)((aDistance - bDistance) * 10000);
    }
}
