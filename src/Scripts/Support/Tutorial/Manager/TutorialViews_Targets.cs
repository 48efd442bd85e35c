/*
 * Keeps a static registry that maps a target id to the visual target carrying it, which tutorial
 * views look up by id. The first target registered under an id keeps that id, and later ones with
 * the same id are ignored. GetTarget logs an error and returns null for an unknown id.
 */
using System.Collections.Generic;

public class TutorialTargets
{
    static TutorialTargets s_instance = new TutorialTargets();

    Dictionary<string, TutorialVisualTarget> m_targets;

    TutorialTargets()
    {
	    m_targets = new Dictionary<string, TutorialVisualTarget>();
    }

    public static TutorialVisualTarget GetTarget(string targetID)
	{
		TutorialVisualTarget target = null;
		if (s_instance.m_targets.TryGetValue(targetID, out target) == false)
		{
			DKCLog.Error($"Attempted to get a target that hasn't been registered! {targetID}");
		}
		return target;
	}

	public static void AddTarget(TutorialVisualTarget target)
	{
		if (s_instance.m_targets.ContainsKey(target.TargetId))
		{
			return;
		}
		s_instance.m_targets[target.TargetId] = target;
	}

	public static void RemoveTarget(TutorialVisualTarget target)
	{
		s_instance.m_targets.Remove(target.TargetId);
	}
}
