/// <summary>
/// The kinds of step a data tutorial (TutorialActionData) can hold, one per tutorial action;
/// the value is stored in the tutorial data, so keep them stable.
/// </summary>
public enum TutorialActionTypes
{
    Message = 0,
    WaitForButtonTapped = 1,
    WaitForCondition = 2,
    WaitForPopup = 3,
    WaitForPopupClose = 4,
    WaitForEnvironment = 5,
    WaitForDefenseSetup = 6,
    WaitForDefenderPicker = 7,
    WaitForAssignedAttackers = 8,
    WaitForMonsterLevelUp = 9,
    WaitForMonsterSelectionAnimation = 10,
    WaitForPrestige = 11,
    WaitForPrestigeState = 12,
    WaitForNUFPrestigeFinish = 13,
    WaitForPVPDefenseOpen = 14,
    WaitForPVPHubPage = 15,
    WaitForRelics = 16,
    NavigateDungeonTo = 17,
    ScrollMonsterCollection = 18,
    Coroutine = 19,
    NUFForceRaidTapToWin = 20,
    NUFPrestigeStart = 21,
    NUFPrestigePerform = 22,
    UnlockGameArea = 23,
    ShowFinger = 24,
    HideFinger = 25
}
