/*
 * Holds a platform bit mask taken from the tutorial data.
 */
using System;

public class PlatformCondition : TutorialCondition
{
    [Flags]
    public enum PlatformType
    {
        Editor = 1 << 0,
        Android = 1 << 1,
        IOS = 1 << 2
    }

    private PlatformType m_platform = PlatformType.Android;

    public PlatformCondition(PlatformType platform)
    {
        m_platform = platform;
    }

    public override bool IsConditionMet()
    {
        bool isMet = false;

        // Only the Android bit of the mask is tested, so a mask of 2 or 3 is met and a mask of 4
        // is not.
        isMet = isMet || (m_platform & PlatformType.Android) != 0;

        return isMet;
    }
}
