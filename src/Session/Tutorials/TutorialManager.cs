/*
 * Owns every tutorial built from the TutorialDataSO asset and drives them each frame. Initialise
 * must run first to create stats, the speech queue, the tutorial list and the ID lookup. Activate
 * then creates the view controller, spawns the view prefab and unlocks areas earned by completed
 * tutorials, and Update does nothing until it has run. Update runs at most one tutorial at a time,
 * recording it as active and listening for its completion. Completion is persisted through
 * key-value storage, written by SaveProfile and read back by LoadProfile.
 */
using Fabric.Crashlytics;
using MelriLor.Core;
using MelriLor.Core.Storage;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour, IInitialised, IProfileDelegate
{
    [SerializeField] private TutorialDataSO m_tutorialData;

    /// <summary>
    /// Keyed by TutorialId; filled in Initialise and used by IsTutorialFinished and
    /// MarkAndSaveCompleted.
    /// </summary>
    private Dictionary<string, Tutorial> m_tutorialsByKey;
    /// <summary>
    /// Keeps creation order, which sets the order tutorials are checked in Update and the index
    /// pairing in UnlockTutorialAreas.
    /// </summary>
    private List<Tutorial> m_allTutorials;

    /// <summary>
    /// The one running tutorial, or null; set in Update and cleared only through
    /// CleanUpActiveTutorial.
    /// </summary>
    private Tutorial m_activeTutorial;

    private TutorialSpeechQueue m_speechQueue;
    private TutorialViewController m_viewController;
    private TutorialStats m_stats;
    /// <summary>
    /// Set by Shutdown so that Update does no further work.
    /// </summary>
    private bool m_isShuttingDown;

    private bool m_isActive = false;
    /// <summary>
    /// Counts only frames where Update passes its guards, so time before Activate or while disabled
    /// is not included; read by TimeCondition.
    /// </summary>
    private float m_sessionPlaytimeSeconds = 0f;
    [SerializeField] private TutorialViewReferences m_tutorialViewPrefab;
    private GameAreaManager m_gameAreaManager;

    [SerializeField] private bool m_isEnabled = true;

    public TutorialViewController ViewController
    {
        get { return m_viewController; }
    }

    public TutorialSpeechQueue SpeechQueue
    {
        get { return m_speechQueue; }
    }

    public TutorialDataSO TutorialData
    {
        get { return m_tutorialData; }
    }

    public TutorialStats Stats
    {
        get { return m_stats; }
    }

    public Tutorial ActiveTutorial
    {
        get { return m_activeTutorial; }
    }

    public string ActiveTutorialID
    {
        get
        {
            if (m_activeTutorial != null)
            {
                return m_activeTutorial.TutorialId;
            }
            else
            {
                // Logs an error and returns null rather than throwing when nothing is active.
                DKCLog.Error("Tried to get ActiveTutorialID while no tutorial was active.");
                return null;
            }
        }
    }

    public float SessionPlaytimeSeconds
    {
        get { return m_sessionPlaytimeSeconds; }
    }

    public void Initialise()
    {
        m_stats = new TutorialStats();
        m_stats.Initialise();
        m_speechQueue = new TutorialSpeechQueue();

        m_allTutorials = TutorialFactory.CreateAll(m_tutorialData.AllTutorials);
        m_tutorialsByKey = new Dictionary<string, Tutorial>(m_allTutorials.Count);
        m_gameAreaManager = ManagerCollection.Get<GameAreaManager>();

        for (int i = 0; i < m_allTutorials.Count; ++i)
        {
            Tutorial tutorial = m_allTutorials[i];
            tutorial.Initialise();
            // The indexer overwrites, so a duplicate ID keeps the later tutorial in the lookup
            // while both stay in the list.
            m_tutorialsByKey[tutorial.TutorialId] = tutorial;
        }
    }

    public void Shutdown()
    {
        // Tears down the active tutorial before the flag stops Update.
        CleanUpActiveTutorial();

        m_isShuttingDown = true;

        m_stats.Shutdown();
    }

    public bool IsTutorialActive()
    {
        return m_activeTutorial != null;
    }

    public void Activate()
    {
        // Guarded so repeated calls do not create a second view controller or prefab instance.
        if(!m_isActive)
        {
            m_isActive = true;
            m_viewController = new TutorialViewController();
            TutorialViewReferences tutorialView = Instantiate(m_tutorialViewPrefab);
            // Keeps the spawned view alive across scene loads.
            DontDestroyOnLoad(tutorialView);

            UnlockTutorialAreas();
        }
    }

    public void Skip()
    {
        // Marks every tutorial complete, then unlocks all areas instead of only those named by
        // tutorial actions.
        for (int i = 0; i < m_allTutorials.Count; ++i)
        {
            Tutorial tutorial = m_allTutorials[i];
            tutorial.MarkCompleteAndTidyUp();
        }

        m_gameAreaManager.UnlockAll();

        ManagerCollection.Get<SceneTransitionManager>().CloseEverything();
        ManagerCollection.Get<PVPAttackRaidManager>().SkipBots();

        // The skip may come before the tutorial views are made (Activate)
        if (this.ViewController != null)
        {
            this.ViewController.HideDarkenator();
            this.ViewController.ResetOverrides();
            this.ViewController.HidePopup();
            this.ViewController.HideFinger();
        }
        // Cleanup runs after the views are hidden, then all completed states are written out.
        CleanUpActiveTutorial();
        SaveProfile();
    }

    public string Id
    {
        // Uses the runtime type name, such as TutorialManager, as the profile delegate ID.
        get { return this.GetType().Name; }
    }

    public void SaveProfile()
    {
        for (int i = 0; i < m_allTutorials.Count; ++i)
        {
            Tutorial tutorial = m_allTutorials[ i ];
            // Only completed tutorials are written; a tutorial finished for now writes nothing,
            // and a later reset leaves any stored true in place.
            if (tutorial.CurrentState == TutorialStates.Completed)
            {
                KeyValueStorage.SetValue(tutorial.ProfileKey, true);
            }
        }
    }

    public void LoadProfile()
    {
        // The active tutorial is hidden and cleaned up before states are replaced, so it does not
        // keep running over reloaded data.
        if (m_activeTutorial != null)
        {
            this.ViewController.HidePopup();
            this.ViewController.HideDarkenator();
            this.ViewController.HideFinger();
			this.ViewController.ResetOverrides();
            CleanUpActiveTutorial();
        }

        for (int i = 0; i < m_allTutorials.Count; ++i)
        {
            Tutorial tutorial = m_allTutorials[ i ];
            // A missing key reads as false, so tutorials with no saved flag are reset.
            bool hasCompleted = (bool) KeyValueStorage.GetValue( tutorial.ProfileKey, false );
            if ( hasCompleted )
            {
                tutorial.MarkCompleteAndTidyUp();
            }
            else
            {
                tutorial.Reset();
            }
        }
    }

    public void PostLoadProfile()
    {
    }

    private void UnlockTutorialAreas()
    {
        // Walks the data entries and built tutorials in step by index and stops at the first
        // tutorial not completed; with tutorials 0 and 1 completed and 2 not, only the
        // UnlockGameArea actions of 0 and 1 run, even if 3 is completed.
        for (int i = 0; i < m_tutorialData.AllTutorials.Count; ++i)
        {
            TutorialData data = m_tutorialData.AllTutorials[ i ];
            var tutorial = m_allTutorials[i];
            if (tutorial.CurrentState != TutorialStates.Completed)
            {
                break;
            }

            for (int actionIndex = 0; actionIndex < data.Actions.Count; ++actionIndex)
            {
                TutorialActionData action = data.Actions[ actionIndex ];
                if (action.ActionType == TutorialActionTypes.UnlockGameArea)
                {
                    // The first action parameter is parsed as an int, narrowed to short and cast
                    // to GameAreas.
                    m_gameAreaManager.UnlockArea( (GameAreas)(short)int.Parse( action.Parameters[ 0 ] ) );
                }
            }
        }
    }

    public bool IsTutorialFinished(string tutorialId)
    {
        Tutorial tutorial = null;
        if (m_tutorialsByKey.TryGetValue(tutorialId, out tutorial))
        {
            // FinishedForNow counts as finished here, unlike SaveProfile, which persists only
            // Completed; an unknown ID gives false.
            return tutorial.CurrentState == TutorialStates.Completed || tutorial.CurrentState == TutorialStates.FinishedForNow;
        }

        return false;
    }

    public bool IsTutorialFinished(string tutorialId, out double timestamp)
    {
        Tutorial tutorial = null;
        if (m_tutorialsByKey.TryGetValue(tutorialId, out tutorial))
        {
            if (tutorial.CurrentState == TutorialStates.Completed || tutorial.CurrentState == TutorialStates.FinishedForNow)
            {
                timestamp = tutorial.FinishedTimestamp;
                return true;
            }
        }

        // The timestamp is -1 whenever false is returned.
        timestamp = -1;
        return false;
    }

    private void Update()
    {
        if (!m_isEnabled || !m_isActive || m_isShuttingDown)
        {
            return;
        }
        m_sessionPlaytimeSeconds += Time.deltaTime;

        // Each frame, a tutorial whose skip conditions hold is completed without starting;
        // otherwise, if none is active, the first whose start conditions hold becomes active. Once
        // one starts, later tutorials in the same pass can still be skipped but not started.
        for (int i = 0, count = m_allTutorials.Count; i < count; ++i)
        {
            Tutorial tutorial = m_allTutorials[i];
            if (tutorial.CheckSkipConditions())
            {
                tutorial.MarkCompleteAndTidyUp();
                DKCLog.Debug("Tutorial Skipping: " + tutorial.TutorialId);
                Crashlytics.SetKeyValue("TutorialSkipping", tutorial.TutorialId);
            }
            else if (m_activeTutorial == null && tutorial.CheckStartConditions())
            {
                m_activeTutorial = tutorial;
                // The subscription is removed in CleanUpActiveTutorial, which keeps one handler
                // per active tutorial.
                m_activeTutorial.OnComplete += OnActiveTutorialEnded;
                DKCLog.Debug ("Tutorial Starting: " + m_activeTutorial.TutorialId);
                Crashlytics.SetKeyValue("TutorialStarting", m_activeTutorial.TutorialId);
                tutorial.StartTutorial();
            }
        }
    }

    private void OnActiveTutorialEnded()
    {
        DKCLog.Debug("Tutorial Ended: " + m_activeTutorial.TutorialId);
        Crashlytics.SetKeyValue("TutorialEnded", m_activeTutorial.TutorialId);
        CleanUpActiveTutorial();
        // Queues a profile save rather than writing storage directly.
        SingletonInstance<Profile>.Instance.QueueSave( this );
    }

    public void MarkAndSaveCompleted(string tutorialID)
    {
        // The indexer throws KeyNotFoundException for an unknown ID.
        m_tutorialsByKey[tutorialID].MarkComplete();
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    private void CleanUpActiveTutorial()
    {
        if (m_activeTutorial != null)
        {
            // TidyUp runs before the handler is removed and the reference cleared.
            m_activeTutorial.TidyUp();
            m_activeTutorial.OnComplete -= OnActiveTutorialEnded;
            m_activeTutorial = null;
        }
    }

    public void ResetTutorial(string tutorialID)
    {
        for (int i = 0; i < m_allTutorials.Count; ++i)
        {
            // Only the first tutorial with a matching ID is reset; nothing happens if none
            // matches.
            if (m_allTutorials[i].TutorialId == tutorialID)
            {
                m_allTutorials[i].Reset();
                break;
            }
        }
    }

    /// <summary>
    /// Resets every tutorial but leaves stored completion flags untouched.
    /// </summary>
    public void DebugResetAll()
    {
        for (int i = 0; i < m_allTutorials.Count; ++i)
        {
            m_allTutorials[i].Reset();
        }
    }

    /// <summary>
    /// Linear search that returns null when no ID matches.
    /// </summary>
    public Tutorial DEBUGGetTutorial(string tutorialID)
    {
        for (int i = 0; i < m_allTutorials.Count; ++i)
        {
            Tutorial tutorial = m_allTutorials[i];
            if (tutorial.TutorialId == tutorialID)
            {
                return tutorial;
            }
        }
        return null;
    }

    public void DebugResetTutorial(string tutorialID)
    {
        ResetTutorial(tutorialID);
    }
}
