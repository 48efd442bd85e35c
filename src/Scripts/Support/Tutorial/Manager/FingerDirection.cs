/// <summary>
/// Which way the tutorial finger points at its target.
/// </summary>
public enum FingerDirection
{
    PointDown = 0,
    PointUp = 1
}
