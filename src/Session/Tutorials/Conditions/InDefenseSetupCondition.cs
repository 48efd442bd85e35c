public class InDefenseSetupCondition : TutorialCondition
{
    public override bool IsConditionMet()
    {
        return ManagerCollection.Get<CharacterManager>().InPvPDefenseSetup;
    }
}
