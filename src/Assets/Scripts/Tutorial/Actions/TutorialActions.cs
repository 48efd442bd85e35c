using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using MelriLor.PCubed.Bank;
using MelriLor.PCubed.Services;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// Pauses the tutorial system for a single frame.
/// </summary>
public class CoroutineAction : TutorialCoroutineAction
{
    public CoroutineAction(CoroutineTypes type) { m_type = type; }
    public enum CoroutineTypes
    {
        None,
        WaitForEndOfFrame,
        WaitForNextFrame
    }

    private CoroutineTypes m_type;

    protected override IEnumerator PerformRoutine()
    {
        switch (m_type)
        {
            case CoroutineTypes.WaitForEndOfFrame: { yield return new WaitForEndOfFrame(); } break;
            case CoroutineTypes.WaitForNextFrame : { yield return null; } break;
        }
    }
}

public class NavigateDungeonToAction : TutorialCoroutineAction
{
    private int m_environment;
    private int m_roomIndex;
    
    public NavigateDungeonToAction(int environment, int roomIndex)
    {
        m_environment   = environment;
        m_roomIndex     = roomIndex;
    }
    
    protected override IEnumerator PerformRoutine()
    {
        EnvironmentManager.Instance.ChangeEnvironment( m_environment );
        EnvironmentManager.Instance.LerpToRoom( m_roomIndex );

        yield return new WaitUntil( () => (EnvironmentManager.Instance.IsLerping == false) );
        yield return null;
    }

}

public class NUFForceRaidTapToWin : TutorialCoroutineAction
{
    private NonCharacterCaster caster = new NonCharacterCaster();
    private List<OngoingEffect> m_ongoingEffects = new List<OngoingEffect>();

    private Stack<Raider> m_stunnedRaiders = new Stack<Raider>();

    private int m_environmentIndex = -1;
    private int m_roomIndex = -1;
    private float m_roomLocation;

    public NUFForceRaidTapToWin(int environmentIndex, int roomIndex, float roomPosition)
    {
        m_environmentIndex  = environmentIndex;
        m_roomIndex         = roomIndex;
        m_roomLocation      = roomPosition;
    }

    protected override IEnumerator PerformRoutine()
    {
        ManagerCollection.Get<TutorialManager>().StartCoroutine( PermaStun() );
        yield return new WaitUntil( () => (ManagerCollection.Get<SceneTransitionManager>().CurrentPopupOrSectionType == PopupType.None ) );

        //Make sure we wait for the raid to start
        Raid raid = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment( m_environmentIndex );
        yield return new WaitUntil(() => raid.CurrentState == Raid.State.Raiding);

        while ( raid.RaidingParty.AliveRaiders.Count > 0 )
        {
            if (m_stunnedRaiders.Count > 0)
            {
                Raider nextToKill = m_stunnedRaiders.Pop();
                if (nextToKill.IsAlive())
                {
                    yield return ManagerCollection.Get<TutorialManager>().StartCoroutine( ForceKillRaider( nextToKill ) );
                    continue; //Don't wait for frame here
                }
            }
            yield return null;
        }

        //remove effects
        for (int i = 0; i < m_ongoingEffects.Count; ++i)
        {
            m_ongoingEffects[i].Terminate();
        }

        m_ongoingEffects.Clear();
    }

    IEnumerator ForceKillRaider(Raider raider)
    {
        EnvironmentManager.Instance.LerpToRoom( raider.RoomIndex );
        yield return new WaitUntil(() => EnvironmentManager.Instance.IsLerping == false );
        yield return null;  //Give enough time for architect to be complete.

        TutorialViewController view = ManagerCollection.Get<TutorialManager>().ViewController;
        view.Darkenate( "room_" + raider.RoomIndex  );
        view.Finger( FingerDirection.PointDown, "room_hit_area_" + raider.RoomIndex );
        view.OverrideInteraction( "room_hit_area_" + raider.RoomIndex );
        yield return new WaitUntil( () => raider.IsAlive() == false );


        //Hide darkenator
        view.HideFinger();
        view.HideDarkenator();
        view.ResetOverrides();
    }

    //Make sure the raider stays stunned
    IEnumerator PermaStun()
    {
        Raid raid = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment( m_environmentIndex );
        yield return new WaitUntil(() => raid.CurrentState == Raid.State.Raiding);

        bool allStunned = false;
        while (!allStunned)
        {
            RaidingParty party = raid.RaidingParty;

            int stunCount = 0;
            int totalCount = 0;

            for (int i = 0; i < party.AliveRaiders.Count; ++i)
            {
                totalCount++;
                Raider raider = party.AliveRaiders[i];
                if (raider.DetermineIfStunned())
                {
                    stunCount++;
                }
                else
                {
                    if (raider.RoomIndex == m_roomIndex && raider.RoomPosition >= m_roomLocation)
                    {
                       StunRaider( raider );
                       m_stunnedRaiders.Push( raider );
                       stunCount++;
                    }
                }
            }

            allStunned = stunCount == totalCount;
            yield return null;
        }
    }

    void StunRaider(Raider raider)
    {
        OngoingEffect stunEffect            = new OngoingEffect()
        {
            Id                              = ManagerCollection.Get<CharacterEffectManager>().TakeNextOngoingEffectId(),
            DurationSeconds                 = int.MaxValue,
            ElapsedTime                     = 0,
            CastEnvironmentIndex            = raider.EnvironmentIndex,
            CastRoomIndex                   = raider.RoomIndex,
            CastPosition                    = raider.RoomPosition,
            Caster                          = caster,
            Definition                      = new SpellEffectDefinition(),
            InitialTarget                   = raider,
            SpellDefinition                 = new SpellDefinition(),
            IsStun                          = true
        };

        raider.AddOngoingEffect( stunEffect );
        ManagerCollection.Get<CharacterEffectManager>().AddOngoingEffect( stunEffect );
        m_ongoingEffects.Add( stunEffect );
    }
}

public class NUFPrestigePerform: InstantTutorialAction
{
    protected override void PerformInstant()
    {
        PrestigeMenuScreen screen = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<PrestigeMenuScreen>();
        screen.Prestige();
        ManagerCollection.Get<SceneTransitionManager>().ToggleUI( SceneTransitionManager.UIState.ShowNoBars );
    }
}

public class NUFPrestigeStart: TutorialCoroutineAction
{
    protected override IEnumerator PerformRoutine()
    {
        PopupType popupType = PopupType.Prestige;

        PrestigeMenuScreen.NextPrestigeIsFirstNuf = true;

        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();

        sceneManager.ShowPopup( popupType );
        sceneManager.ToggleUI( SceneTransitionManager.UIState.ShowNoBars );

        yield return new WaitUntil( () => sceneManager.CurrentSectionType == popupType );

        sceneManager.ToggleUI( SceneTransitionManager.UIState.ShowNoBars );
        PrestigeMenuScreen popup = sceneManager.GetCurrentPopup<PrestigeMenuScreen>();
        yield return new WaitUntil( () => popup.IsInNufAnimState( "NUFDefault" ) );

    }
}

public class ScrollMonsterCollectionAction : TutorialCoroutineAction
{
    private string m_targetId;

    public ScrollMonsterCollectionAction(string targetId)
    {
        m_targetId = targetId;
    }

    protected override IEnumerator PerformRoutine()
    {
        MonsterCollectionPopup popup = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<MonsterCollectionPopup>();
        while(popup == null)
        {
            yield return null;
            popup = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<MonsterCollectionPopup>();
        }

        TutorialVisualTarget target = TutorialTargets.GetTarget(m_targetId);
        popup.SetLerpTarget(target.transform as RectTransform);
        yield return ManagerCollection.Get<TutorialManager>().StartCoroutine(popup.PerformNUFLerp(0.5f));
    }
}


/// <summary>
/// Shows a message to the player once.
/// </summary>
public sealed class TutorialMessageAction : TutorialAction
{
    private TutorialSpeechData m_speechData;

    public TutorialMessageAction(TutorialSpeechData data)
    {
#if UNITY_EDITOR || DKC_DEBUG || DKC_DEBUG_FORCE
        
        if (string.IsNullOrEmpty( data.Translation ) == false)
        {
            if (LocalizationManager.GetTranslation( data.Translation ) == null)
            {
                DKCLog.Error("Tutorial: " + TutorialManager.CurrentTutorialId + ": " + data.Translation + " has no translation!");
            }
        }

#endif
        m_speechData = data;
    }

    public override void Perform()
    {
        TutorialManager manager = ManagerCollection.Get<TutorialManager>();
        manager.SpeechQueue.QueueText(m_speechData);
        manager.ViewController.ShowPopup();

        TutorialEvents.OnTutorialDismissed += OnMessageHidden;
    }

    public override void TidyUp()
    {
        // In case of tutorial being closed before it's been seen.
        TutorialEvents.OnTutorialDismissed -= OnMessageHidden;
    }

    private void OnMessageHidden()
    {
        Finished();
    }
}

public class WaitForAssignedAttackersAction : TutorialCoroutineAction
{
    protected override IEnumerator PerformRoutine()
    {
        PVPHubPopupNew popup = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<PVPHubPopupNew>();
        RaiderPicker raiderPicker = (popup.GetTab( PVPHubPopupNew.TabType.Raiding ).Content as PVPHubRaidingTab).RaiderPicker;
        yield return new WaitUntil( () => raiderPicker.PickedRaiders.Count > 0 );
    }
}

public class WaitForButtonTapped : TutorialAction
{
    private DKCButton m_button;
    private string m_targetID = string.Empty;

    public WaitForButtonTapped(string targetID)
    {
        m_targetID = targetID;
    }

    public override void Perform()
    {
        TutorialVisualTarget target = TutorialTargets.GetTarget( m_targetID );
        m_button = target.GetComponent<DKCButton>();
        
        if (m_button == null)
        {
            Finished();
        }
        else
        {
            m_button.OnClick.AddListener( OnClick );
        }
    }

    public sealed override void TidyUp()
    {
        m_button.OnClick.RemoveListener( OnClick );
    }

    private void OnClick( Vector3 v )
    {
        Finished();
    }
}

public class WaitForConditionAction : TutorialCoroutineAction
{
    private TutorialCondition m_condition;

    public WaitForConditionAction(TutorialConditionTypes type, string conditionParams)
    {
        m_condition = TutorialConditionFactory.CreateCondition( type, conditionParams.Split('|') );
    }

    protected override IEnumerator PerformRoutine()
    {
        yield return new WaitUntil(() => (m_condition.IsConditionMet() == true));
    }
}

public class WaitForDefenderPickerAction : TutorialCoroutineAction
{
    private SceneTransitionManager m_sceneManager;
    private DefenderSelection.DefenderState m_state;
    
    public WaitForDefenderPickerAction(DefenderSelection.DefenderState state)
    {
        m_state = state;
    }

    protected override IEnumerator PerformRoutine()
    {
        yield return new WaitUntil( () => (EnvironmentManager.UI.ActiveDefenderState == m_state) );
    }
}

public class WaitForDefenseSetupAction : TutorialAction
{
    public override void Perform()
    {
        ManagerCollection.Get<DefenseSetupManager>().OnDefenderAssigned += OnDefenderAssigned;
    }

    public sealed override void TidyUp()
    {
        ManagerCollection.Get<DefenseSetupManager>().OnDefenderAssigned -= OnDefenderAssigned;
    }

    private void OnDefenderAssigned(Defender defender, int loc, int room)
    {
        DefenseSetup setup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
        if (setup.CharactersCount() > 0)
        {
            Finished();
        }
    }
}

public class WaitForEnvironmentAction : TutorialAction
{
    private int m_environmentIndex = -1;

    public WaitForEnvironmentAction(int index)
    {
        m_environmentIndex = index;
    }

    public override void Perform()
    {
        EnvironmentManager.Instance.OnEnvironmentIndexChanged += OnIndexChanged;
        OnIndexChanged();
    }

    public sealed override void TidyUp()
    {
        EnvironmentManager.Instance.OnEnvironmentIndexChanged -= OnIndexChanged;
    }

    private void OnIndexChanged()
    {
        if (EnvironmentManager.CurrentEnvironmentIndex == m_environmentIndex)
        {
            Finished();
        }
    }
}

public class WaitForMonsterLevelUpAction : TutorialAction
{
    public override void Perform()
    {
        ManagerCollection.Get<CharacterManager>().OnDefenderPurchased += OnDefenderPurchased;
    }

    public sealed override void TidyUp()
    {
        ManagerCollection.Get<CharacterManager>().OnDefenderPurchased -= OnDefenderPurchased;
    }

    void OnDefenderPurchased(Defender d, int l)
    {
        Finished();
    }
}

public class WaitForMonsterSelectionAnimationAction : TutorialCoroutineAction
{
    public WaitForMonsterSelectionAnimationAction(bool isRunning)
    {
    }

    protected override IEnumerator PerformRoutine()
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();

        yield return new WaitUntil( () => sceneManager.GetCurrentPopup<CollectableInfoPopup>() != null );
    }
}

public class WaitForNUFPrestigeFinish: TutorialCoroutineAction
{

    protected override IEnumerator PerformRoutine()
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        PrestigeMenuScreen popup = sceneManager.GetCurrentPopup<PrestigeMenuScreen>();

        yield return new WaitUntil( () => popup.IsInNufAnimState( "NUFDefault" ) );
    }
}

public class WaitForPopupAction : TutorialAction
{
    private PopupType m_popupType = PopupType.None;

    public WaitForPopupAction(PopupType popupType)
    {
        m_popupType = popupType;
    }

    public override void Perform()
    {
        if (m_popupType == PopupType.None)
        {
            ManagerCollection.Get<SceneTransitionManager>().OnPopupClosed += OnPopupClosed;
            ManagerCollection.Get<SceneTransitionManager>().OnSectionExited += OnPopupClosed;
            CheckCurrentPopup();
        }
        else
        {
            ManagerCollection.Get<SceneTransitionManager>().OnPopupShown += OnPopupShown;
            ManagerCollection.Get<SceneTransitionManager>().OnSectionEntered += OnPopupShown;
            CheckCurrentPopup();
        }
    }

    public sealed override void TidyUp()
    {
        ManagerCollection.Get<SceneTransitionManager>().OnPopupClosed -= OnPopupClosed;
        ManagerCollection.Get<SceneTransitionManager>().OnSectionExited -= OnPopupClosed;
        ManagerCollection.Get<SceneTransitionManager>().OnPopupShown -= OnPopupShown;
        ManagerCollection.Get<SceneTransitionManager>().OnSectionEntered -= OnPopupShown;
    }

    private void OnPopupShown(PopupType type)
    {
        if (type == m_popupType)
        {
            Finished();
        }
    }

    private void OnPopupClosed(PopupType type)
    {
        CheckCurrentPopup();
    }

    private void CheckCurrentPopup()
    {
        if (ManagerCollection.Get<SceneTransitionManager>().CurrentPopupOrSectionType == m_popupType)
        {
            Finished();
        }
    }
}

public class WaitForPopupCloseAction : TutorialAction
{
    private PopupType m_popupType;

    public WaitForPopupCloseAction(PopupType popupType)
    {
        m_popupType = popupType;
    }

    public override void Perform()
    {
        ManagerCollection.Get<SceneTransitionManager>().OnPopupClosed += OnPopupClosed;
        ManagerCollection.Get<SceneTransitionManager>().OnSectionExited += OnPopupClosed;
    }

    public sealed override void TidyUp()
    {
        ManagerCollection.Get<SceneTransitionManager>().OnPopupClosed -= OnPopupClosed;
        ManagerCollection.Get<SceneTransitionManager>().OnSectionExited -= OnPopupClosed;
    }

    private void OnPopupClosed(PopupType type)
    {
        if (type == m_popupType)
        {
            Finished();
        }
    }
}

public class WaitForPrestigeAction : TutorialAction
{
    public override void Perform()
    {
        ManagerCollection.Get<PrestigeManager>().OnPrestigeDataPass += OnPrestige;
    }

    public sealed override void TidyUp()
    {
        ManagerCollection.Get<PrestigeManager>().OnPrestigeDataPass -= OnPrestige;
    }

    void OnPrestige()
    {
        Finished();
    }
}

public class WaitForPrestigeStateAction : TutorialCoroutineAction
{
    private PrestigeMenuScreen.State m_desiredState;
    private bool m_orFurther;

    public WaitForPrestigeStateAction( PrestigeMenuScreen.State desiredState, bool orFurther )
    {
        m_desiredState = desiredState;
        m_orFurther = orFurther;
    }

    protected override IEnumerator PerformRoutine()
    {
        PrestigeMenuScreen screen = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<PrestigeMenuScreen>();
        if (screen != null)
        {
            if ( m_orFurther )
            {
                yield return new WaitUntil( () => screen.CurrentState >= m_desiredState );
            }
            else
            {
                yield return new WaitUntil( () => screen.CurrentState == m_desiredState );
            }
        }
    }
}

public class WaitForPVPDefenseOpenAction : TutorialCoroutineAction
{
    protected override IEnumerator PerformRoutine()
    {
        yield return new WaitUntil( () => 
            SingletonInstance<UserInterfaceManager>.Instance.PVPDefenseSetupUI.gameObject.activeSelf );
        yield return null;
    }
}

public class WaitForPVPHubPageAction : TutorialCoroutineAction
{
    private PVPHubPopupNew.PageType m_page;

    public WaitForPVPHubPageAction(PVPHubPopupNew.PageType page)
    {
        m_page = page;
    }

    protected override IEnumerator PerformRoutine()
    {
        PVPHubPopupNew popup = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<PVPHubPopupNew>();

        yield return new WaitUntil( () => popup.CurrentPage != null && popup.CurrentPage.Type == m_page );
        yield return null;
    }
}

public class WaitForRelicsAction : TutorialCoroutineAction
{
    private int m_relicCount;

    public WaitForRelicsAction( int count )
    {
        m_relicCount = count;
    }

    protected override IEnumerator PerformRoutine()
    {
        yield return new WaitUntil( () => ManagerCollection.Get<ArtifactManager>().OwnedArtifacts.Count >= m_relicCount );
    }
}
