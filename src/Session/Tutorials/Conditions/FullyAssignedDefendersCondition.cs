using Clicker.Core;

/// <summary>
/// Met when nothing is left to assign: every owned defender is placed, or every room open to one has a defender.
/// </summary>
public class FullyAssignedDefendersCondition : TutorialCondition
{
    public override bool IsConditionMet()
    {
        CharacterManager characters = ManagerCollection.Get<CharacterManager>();
        var ownedDefenders = characters.GetOwnedDefenders();
        bool anyUnassigned = false;
        for (int i = 0; i < ownedDefenders.Count; i++)
        {
            if (!ownedDefenders[i].IsAssigned())
            {
                anyUnassigned = true;
                break;
            }
        }

        if (!anyUnassigned)
        {
            return true;
        }

        // In the PvP defense setup every room of an owned location is open, as in the defender picker
        bool allRoomsOpen = characters.InPvPDefenseSetup;
        DefenseSetup setup = CharacterManager.GetCurrentSetup();
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        for (int location = 0; location < generators.MaxGeneratorGroups; location++)
        {
            CurrencyGeneratorGroup group = generators.GetCurrencyGeneratorGroup(location);
            if (group == null || !group.IsPurchased)
            {
                continue;
            }

            for (int room = 0; room < generators.MaxGeneratorsPerGroup; room++)
            {
                bool isOpen = allRoomsOpen || generators.IsGeneratorOwned(location, room);
                if (isOpen && setup.GetAssignedCharacter(location, room) == null)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
