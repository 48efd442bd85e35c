using System;
using System.Collections.Generic;

/// <summary>
/// A tutorial starts Idle, becomes Running, and ends as Completed or FinishedForNow. Initialise
/// fills the condition and action lists through the abstract Add hooks.
/// </summary>
public abstract class Tutorial
{
	public abstract string  TutorialId { get; }
	public abstract bool AutoSave { get; }
	TutorialStates m_currentState = TutorialStates.Idle;
	TutorialAction m_currentAction = null;
	bool m_isBackButtonAllowed = false;
	double m_finishedTimestamp = 0.0;
	
	List<TutorialCondition> m_skipConditions = new List<TutorialCondition>();
	List<TutorialCondition> m_conditions = new List<TutorialCondition>();
	List<TutorialAction> m_actions = new List<TutorialAction>();
	
	string m_profileKey = string.Empty;
	/// <summary>
	/// Starts at -1 so the first StartNextAction increments it to 0.
	/// </summary>
	int m_actionIndex = -1;
	
	public event Action OnComplete;
	
	public string ProfileKey => m_profileKey;
	public TutorialStates CurrentState => m_currentState;
	public double FinishedTimestamp => m_finishedTimestamp;
	public bool IsBackButtonAllowed => m_isBackButtonAllowed;
	
	
	public void Initialise()
	{
		AddSkipConditions();
		AddConditions();
		AddActions();
		// For example, a TutorialId of "Intro" gives the key "NUF.Intro".
		m_profileKey = $"NUF.{TutorialId}";
	}


	//load in the conditions and actions of this tutorial
	protected abstract void AddSkipConditions();
	//load in the conditions and actions of this tutorial
	protected abstract void AddConditions();
	//load in the conditions and actions of this tutorial
	protected abstract void AddActions();

    // Helper to add a skip condition
    protected void AddSkipCondition(TutorialCondition condition)
    {
        m_skipConditions.Add(condition);
    }

	// Helper to add a condition
	protected void AddCondition(TutorialCondition condition)
	{
		m_conditions.Add(condition);
	}

	// Helper to add an action
	protected void AddAction(TutorialAction action)
	{
		m_actions.Add(action);
	}

    // Just try and figure out if we meet our start conditions
    public bool CheckStartConditions()
	{
	    // Only an idle tutorial can start. An empty condition list counts as met, so a tutorial
	    // with no conditions starts on its first check.
	    if (m_currentState == TutorialStates.Idle && AllConditionsMet(m_conditions))
	    {
	        return true;
	    }
		return false;
	}
	
    // Check if we need to skip this tutorial
	public bool CheckSkipConditions()
	{
	    // The count check is needed because AllConditionsMet returns true for an empty list.
	    // Without it, every tutorial with no skip conditions would be skipped.
	    if (m_currentState == TutorialStates.Idle && m_skipConditions.Count > 0 && AllConditionsMet(m_skipConditions))
	    {
	        return true;
	    }
		return false;
	}
	
	// Mark this as complete, but it will not run through all the steps
	public void MarkComplete()
	{
		// Keeps the first finish time, so marking an already finished tutorial does not move the
		// timestamp.
		if (m_currentState != TutorialStates.Completed && m_currentState != TutorialStates.FinishedForNow)
		{
			m_finishedTimestamp = DKCTime.UtcNowTimestamp;
		}
		m_currentState = TutorialStates.Completed;
	}
	
	public void MarkCompleteAndTidyUp()
	{
		MarkComplete();
		
		// Have to do this here because TidyUp might not get called yet (e.g. we're fast-forwarding tutorials)
		if (m_currentAction != null)
		{
			m_currentAction.TidyUp();
		}
	}

	// clean up our tutorial at the end
	public void TidyUp()
	{
		if (m_currentAction != null)
		{
			m_currentAction.OnComplete -= OnStepCompleted;
			m_currentAction.TidyUp();
		}
	}

	// Reset the state so this tutorial can run again
	public void Reset()
	{
		// Only the state is reset. The timestamp and action index keep their values until
		// StartTutorial runs.
		m_currentState = TutorialStates.Idle;
	}

	// Start the actions
	public void StartTutorial()
	{
		m_currentState = TutorialStates.Running;
		m_actionIndex = -1;
		StartNextAction();
	}

	// start the next action
	void StartNextAction()
	{
		// Actions run one at a time, each started by the previous one's OnComplete. With no
		// actions, the tutorial completes straight away.
		m_actionIndex++;
		if (m_actionIndex < m_actions.Count)
		{
			m_currentAction = m_actions[m_actionIndex];
			m_currentAction.OnComplete += OnStepCompleted;
			m_currentAction.Perform();
		}
		else
		{
			m_currentAction = null;
			CompleteTutorial();
		}
	}

	// Callback for when an action finishes
	void OnStepCompleted()
	{
		// Unsubscribe before advancing, so a repeated OnComplete from this action cannot advance
		// the tutorial twice.
		m_currentAction.OnComplete -= OnStepCompleted;
		StartNextAction();
	}

	// Complete the tutorial
	void CompleteTutorial()
	{
		// A tutorial already marked Completed keeps its state and timestamp. Without AutoSave it
		// ends as FinishedForNow.
		if (m_currentState != TutorialStates.Completed)
		{
			if (AutoSave)
			{
				m_currentState = TutorialStates.Completed;
			}
			else
			{
				m_currentState = TutorialStates.FinishedForNow;
			}
			m_finishedTimestamp = DKCTime.UtcNowTimestamp;
		}

		if (OnComplete != null)
		{
			OnComplete.Invoke();
		}
		else
		{
			DKCLog.Warning($"Tutorial Ended while nothing was listening: {TutorialId}");
		}
	}

	// Confirm that all passed conditions have been met
	bool AllConditionsMet(List<TutorialCondition> conditions)
	{
		// Stops at the first unmet condition, so later conditions are not evaluated.
		for(int i = 0; i < conditions.Count; i++)
		{
			if(conditions[i].IsConditionMet() == false)
			{
				return false;
			}
		}
		return true;
	}

	public override string ToString()
	{
		return TutorialId;
	}

	public List<TutorialAction> DEBUG_Actions()
	{
		return m_actions;
	}
}
