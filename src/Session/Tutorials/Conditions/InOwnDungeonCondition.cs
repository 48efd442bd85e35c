public class InOwnDungeonCondition : TutorialCondition
{
    private bool m_wantOwnDungeon = true;

    public InOwnDungeonCondition(bool inOwnDungeon)
    {
        m_wantOwnDungeon = inOwnDungeon;
    }

    public override bool IsConditionMet()
    {
        return ManagerCollection.Get<CharacterManager>().InOwnDungeon == m_wantOwnDungeon;
    }
}
