using System.Collections.Generic;

/// <summary>
/// The hit areas the tutorial lets through while it has taken over interaction; empty when nothing is overridden.
/// </summary>
public class HitAreaRegistry
{
    private static HitAreaRegistry s_instance;

    private readonly List<HitArea> m_overrideHitAreas = new List<HitArea>();

    public static HitAreaRegistry Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new HitAreaRegistry();
            }
            return s_instance;
        }
    }

    public void RegisterOverrideHitArea(HitArea hitArea)
    {
        if (hitArea != null && !m_overrideHitAreas.Contains(hitArea))
        {
            m_overrideHitAreas.Add(hitArea);
        }
    }

    public void ClearOverrides()
    {
        m_overrideHitAreas.Clear();
    }
}
