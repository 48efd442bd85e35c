using System.Globalization;

/// <summary>
/// Makes the tutorial action of a TutorialActionData step; its parameters are read by position, as stored in the tutorial data.
/// </summary>
public static class TutorialActionFactory
{
    public static TutorialAction CreateAction(TutorialActionData data)
    {
        string[] p = data.Parameters;
        TutorialAction action = null;

        switch (data.ActionType)
        {
            case TutorialActionTypes.Message:
                {
                    TutorialSpeechData speech = new TutorialSpeechData();
                    speech.ID = p[0];
                    speech.Character = p.Length > 1 ? p[1] : string.Empty;
                    speech.Face = p.Length > 2 ? p[2] : string.Empty;
                    action = new TutorialMessageAction(speech);
                    break;
                }

            case TutorialActionTypes.WaitForButtonTapped:
                action = new WaitForButtonTapped(p[0]);
                break;

            case TutorialActionTypes.WaitForCondition:
                action = new WaitForConditionAction((TutorialConditionTypes)int.Parse(p[0]), p.Length > 1 ? p[1] : string.Empty);
                break;

            case TutorialActionTypes.WaitForPopup:
                action = new WaitForPopupAction((PopupType)int.Parse(p[0]));
                break;

            case TutorialActionTypes.WaitForPopupClose:
                action = new WaitForPopupCloseAction((PopupType)int.Parse(p[0]));
                break;

            case TutorialActionTypes.WaitForEnvironment:
                action = new WaitForEnvironmentAction(int.Parse(p[0]));
                break;

            case TutorialActionTypes.WaitForDefenseSetup:
                action = new WaitForDefenseSetupAction();
                break;

            case TutorialActionTypes.WaitForDefenderPicker:
                action = new WaitForDefenderPickerAction((DefenderSelection.DefenderState)int.Parse(p[0]));
                break;

            case TutorialActionTypes.WaitForAssignedAttackers:
                action = new WaitForAssignedAttackersAction();
                break;

            case TutorialActionTypes.WaitForMonsterLevelUp:
                action = new WaitForMonsterLevelUpAction();
                break;

            case TutorialActionTypes.WaitForMonsterSelectionAnimation:
                action = new WaitForMonsterSelectionAnimationAction(p.Length > 0 && bool.Parse(p[0]));
                break;

            case TutorialActionTypes.WaitForPrestige:
                action = new WaitForPrestigeAction();
                break;

            case TutorialActionTypes.WaitForPrestigeState:
                action = new WaitForPrestigeStateAction((PrestigeMenuScreen.State)int.Parse(p[0]), p.Length > 1 && bool.Parse(p[1]));
                break;

            case TutorialActionTypes.WaitForNUFPrestigeFinish:
                action = new WaitForNUFPrestigeFinish();
                break;

            case TutorialActionTypes.WaitForPVPDefenseOpen:
                action = new WaitForPVPDefenseOpenAction();
                break;

            case TutorialActionTypes.WaitForPVPHubPage:
                action = new WaitForPVPHubPageAction((PVPHubPopupNew.PageType)int.Parse(p[0]));
                break;

            case TutorialActionTypes.WaitForRelics:
                action = new WaitForRelicsAction(int.Parse(p[0]));
                break;

            case TutorialActionTypes.NavigateDungeonTo:
                action = new NavigateDungeonToAction(int.Parse(p[0]), int.Parse(p[1]));
                break;

            case TutorialActionTypes.ScrollMonsterCollection:
                action = new ScrollMonsterCollectionAction(p[0]);
                break;

            case TutorialActionTypes.Coroutine:
                action = new CoroutineAction((CoroutineAction.CoroutineTypes)int.Parse(p[0]));
                break;

            case TutorialActionTypes.NUFForceRaidTapToWin:
                action = new NUFForceRaidTapToWin(int.Parse(p[0]), int.Parse(p[1]), float.Parse(p[2], CultureInfo.InvariantCulture));
                break;

            case TutorialActionTypes.NUFPrestigeStart:
                action = new NUFPrestigeStart();
                break;

            case TutorialActionTypes.NUFPrestigePerform:
                action = new NUFPrestigePerform();
                break;

            case TutorialActionTypes.UnlockGameArea:
                action = new UnlockGameAreaAction((GameAreas)(short)int.Parse(p[0]));
                break;

            case TutorialActionTypes.ShowFinger:
                action = new ShowFingerAction((FingerDirection)int.Parse(p[0]), p[1]);
                break;

            case TutorialActionTypes.HideFinger:
                action = new HideFingerAction();
                break;

            default:
                DKCLog.Error("Missing mapping for Tutorial Action Type: " + data.ActionType + " in TutorialActionFactory");
                break;
        }

        return action;
    }
}
