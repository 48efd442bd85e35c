/*
 * Defines the polled condition contract and the factory that builds conditions from tutorial data.
 * Each condition answers IsConditionMet on demand from the values it was built with. The factory
 * switches on the condition type and parses the string parameter array by position, converting to
 * double, int, float, bool or an enum as that type expects. Types with no case log an error and
 * yield null, so callers receive null rather than an exception for unmapped types.
 */
using System;
using UnityEngine;

public abstract class TutorialCondition
{
	/// <summary>
	/// Evaluated each time it is asked; most implementations read live game state, so repeated
	/// calls can give different answers.
	/// </summary>
	public abstract bool IsConditionMet();
}

public static class TutorialConditionFactory
{
	/// <summary>
	/// Unpacks a data record into its type and parameter array.
	/// </summary>
	public static TutorialCondition CreateCondition(TutorialConditionData data)
	{
		return CreateCondition(data.ConditionType, data.Parameters);
	}

    /// <summary>
    /// Parameters are read by index, so an array shorter than a case needs throws
    /// IndexOutOfRangeException, and text that does not parse throws FormatException; double.Parse
    /// and float.Parse use the current culture's number format.
    /// </summary>
    public static TutorialCondition CreateCondition(TutorialConditionTypes type, string[] paramSplit)
    {
        // Stays null when the type falls through to the default case.
        TutorialCondition condition = null;

        switch (type)
        {
            case TutorialConditionTypes.GoldAmount:
                {
                    // One parameter: the gold amount as a double.
                    condition = new GoldCondition(double.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.CurrencyAmount:
                {
                    // Two parameters: the amount, then the currency as its integer enum value, for
                    // example {"500", "1"}.
                    condition = new CurrencyCondition(double.Parse(paramSplit[0]), (Currency)int.Parse(paramSplit[1]));
                    break;
                }

            case TutorialConditionTypes.TutorialCompleted:
                {
                    // The parameter is used as the tutorial ID without parsing.
                    condition = new TutorialCompletedCondition(paramSplit[0]);
                    break;
                }

            case TutorialConditionTypes.UpgradeCount:
                {
                    // One integer parameter for the total upgrade count.
                    condition = new UpgradeCountCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.RoomLevel:
                {
                    // One integer parameter for the generator count that must be reached.
                    condition = new RoomLevelCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.RoomsOwned:
                {
                    condition = new RoomsOwnedCountCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.PurchasesMadeCondition:
                {
                    condition = new PurchasesMadeCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.Platform:
                {
                    // The integer is the platform bit mask, so 3 combines Editor and Android.
                    condition = new PlatformCondition((PlatformCondition.PlatformType)int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.WheelSpun:
                {
                    // Takes no parameters; any that are given are ignored.
                    condition = new WheelSpunCondition();
                    break;
                }

            case TutorialConditionTypes.CurrentPopup:
                {
                    // Enum casts from parsed integers are not range-checked, so an unknown number
                    // still produces a condition.
                    condition = new CurrentPopupCondition((PopupType)int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.AssignedDefenders:
                {
                    condition = new AssignedDefendersCount(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.RaidStatus:
                {
                    condition = new RaidStatusCondition((RaidStatusCondition.RaidStatus)int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.LocationUnlocked:
                {
                    condition = new LocationUnlockedCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.RaidsCompleted:
                {
                    condition = new RaidsCompletedCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.UpgradesSinceLastStep:
                {
                    condition = new UpgradesSinceLastStepCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.RaidPastPoint:
                {
                    // Three parameters in order: environment index, room index, then position
                    // within the room, for example {"0", "2", "0.5"}.
                    condition = new RaidPastPointCondition(int.Parse(paramSplit[0]), int.Parse(paramSplit[1]), float.Parse(paramSplit[2]));
                    break;
                }

            case TutorialConditionTypes.OwnedMonsters:
                {
                    condition = new OwnedDefendersCountCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.OwnDefendersOfRarity:
                {
                    // Rarity comes first as an integer, then the required count; the
                    // assigned-defenders case below uses the same order.
                    condition = new OwnDefendersOfRarityCondition((Rarity)int.Parse(paramSplit[0]), int.Parse(paramSplit[1]));
                    break;
                }

            case TutorialConditionTypes.AssignedDefendersOfRarity:
                {
                    condition = new AssignedDefendersOfRarityCount((Rarity)int.Parse(paramSplit[0]), int.Parse(paramSplit[1]));
                    break;
                }

            case TutorialConditionTypes.InOwnDungeon:
                {
                    // bool.Parse accepts only "true" or "false", in any letter case.
                    condition = new InOwnDungeonCondition(bool.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.OnlineStatus:
                {
                    condition = new OnlineStatusCondition(bool.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.DeadDefenders:
                {
                    condition = new DeadDefendersCountCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.PVPRaidsWon:
                {
                    condition = new PVPRaidsWonCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.PVPEventStatus:
                {
                    condition = new PVPEventStatusCondition(bool.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.CanAffordLocation:
                {
                    condition = new CanAffordLocationCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.CurrentLocation:
                {
                    condition = new CurrentLocationCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.PlaytimeSeconds:
                {
                    // Parsed as an int and widened to the double threshold TimeCondition stores.
                    condition = new TimeCondition(Int32.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.AfterTutorialCompleted:
                {
                    // The first parameter is a tutorial ID, the second a double.
                    condition = new AfterTutorialCompletedCondition(paramSplit[0], Double.Parse(paramSplit[1]));
                    break;
                }

            case TutorialConditionTypes.CanAffordChestCondition:
                {
                    // Passes the raw string through unparsed.
                    condition = new CanAffordChestCondition(paramSplit[0]);
                    break;
                }

            case TutorialConditionTypes.FullyAssignedDefenders:
                {
                    // Takes no parameters.
                    condition = new FullyAssignedDefendersCondition();
                    break;
                }

            case TutorialConditionTypes.InDefenseSetup:
                {
                    condition = new InDefenseSetupCondition();
                    break;
                }

            case TutorialConditionTypes.TrapsCount:
                {
                    condition = new TrapsOwnedCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.SpellCardsCount:
                {
                    condition = new SpellCardsOwnedCondition(int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.WaitForPvpHubPage:
                {
                    condition = new WaitForPVPHubPageCondition((PVPHubPopupNew.PageType)int.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.CanAffordRoomCondition:
                {
                    // Two integer parameters, passed in the order given.
                    condition = new CanAffordRoomCondition(Int32.Parse(paramSplit[0]), Int32.Parse(paramSplit[1]));
                    break;
                }

            case TutorialConditionTypes.RelicCount:
                {
                    condition = new RelicCountCondition(Int32.Parse(paramSplit[0]));
                    break;
                }
            case TutorialConditionTypes.LifetimePrestiges:
                {
                    // An integer count followed by a boolean flag.
                    condition = new LifetimePrestigesCondition(Int32.Parse(paramSplit[0]), bool.Parse(paramSplit[1]));
                    break;
                }

            case TutorialConditionTypes.CanAffordRelic:
                {
                    condition = new CanAffordRelicCondition(bool.Parse(paramSplit[0]));
                    break;
                }

            case TutorialConditionTypes.PrestigeState:
                {
                    // The first integer is cast to the prestige menu state; the second parameter
                    // is the orFurther flag.
                    condition = new PrestigeStateCondition((PrestigeMenuScreen.State)Int32.Parse(paramSplit[0]), bool.Parse(paramSplit[1]));
                    break;
                }

            case TutorialConditionTypes.PoisonRaining:
                {
                    condition = new PoisonRaining(bool.Parse(paramSplit[0]));
                    break;
                }

			default:
                {
					// Logs the unmapped type name and leaves the result null.
					DKCLog.Error("Missing mapping for Tutorial Condition Type: " + type + " in TutorialConditionFactory");
                    break;
                }
        }

        return condition;
    }
}
