/// <summary>
/// Consumes a shared static flag: a true read is reported once, then the flag is cleared.
/// </summary>
public class WheelSpunCondition : TutorialCondition
{
    public static bool s_wheelSpun = false;

    public WheelSpunCondition()
	{
    }

    public override bool IsConditionMet()
    {
        if (s_wheelSpun)
        {
            s_wheelSpun = false;
            return true;
        }

        return false;
    }
}
