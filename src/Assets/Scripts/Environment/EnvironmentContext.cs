/*
 * Stores the multi-buy stage and the purchase count derived from it, and raises
 * OnMultiBuyValueChanged when the stage changes. Public changes go through SetMultiBuyStage, which
 * also queues a profile save once the profile is loaded. Loading restores the stage without
 * notifying, and PostLoadProfile then either announces it or resets it. Prestige data passes reset
 * the stage to X1 unless it is Max.
 */
using System;
using MelriLor.Core.Storage;

public class EnvironmentContext : IInitialised, IProfileDelegate
{
    public enum MultiBuyStages
    {
        X1,
		X10,
		X50,
		Max
    }

    public Action OnMultiBuyValueChanged;
    private int m_multiBuyValue = 1;
    private MultiBuyStages m_multiBuyStage;

    public int MultiBuyValue 
	{
		get { return m_multiBuyValue; }
	} 

	public MultiBuyStages MultiBuyStage
	{
		get { return m_multiBuyStage; }
	}

    public void Initialise()
    {
        ManagerCollection.Get<PrestigeManager>().OnPrestigeDataPass += OnPrestige;
    }

    public void Shutdown()
    {
        ManagerCollection.Get<PrestigeManager>().OnPrestigeDataPass -= OnPrestige;
    }

    private void OnPrestige()
    {
        if (m_multiBuyStage != MultiBuyStages.Max)
        {
            SetMultiBuyStage(MultiBuyStages.X1);
        }
    }
    
	/// <summary>
	/// Advances one stage and wraps past Max back to X1. While the Multibuy area is unavailable,
	/// X10 and X50 are skipped, so X1 goes to Max and Max wraps to X1.
	/// </summary>
	public void ToggleMultiBuyStage()
	{
		var nextStage = m_multiBuyStage + 1;

		if (nextStage == MultiBuyStages.X10)
		{
            var multibuyArea = ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.Multibuy);

			if (!multibuyArea.IsAvailable)
			{
                nextStage = MultiBuyStages.Max;
			}
		}
        
		if (nextStage > MultiBuyStages.Max)
		{
			nextStage = MultiBuyStages.X1;
		}

		SetMultiBuyStage(nextStage);
    }

    public void SetMultiBuyStage(MultiBuyStages stage)
    {
        SetMultiBuyStageInternal(stage, true);

        // Trigger a save
        if( SingletonInstance<Profile>.Instance.IsLoaded )
            SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    private void SetMultiBuyStageInternal(MultiBuyStages stage, bool notify)
    {
        var prevStage = m_multiBuyStage;

        m_multiBuyStage = stage;

        // Max maps to a count of 1, the same as X1. A stored int outside the enum matches no
        // branch and leaves the previous count in place.
        if (m_multiBuyStage == MultiBuyStages.X1)
		{
			m_multiBuyValue = 1;
		}
		else if (m_multiBuyStage == MultiBuyStages.X10)
		{
			m_multiBuyValue = 10;
		} 
		else if (m_multiBuyStage == MultiBuyStages.X50)
		{
			m_multiBuyValue = 50;
		} 
		else if (m_multiBuyStage == MultiBuyStages.Max)
		{
			m_multiBuyValue = 1;
		} 

        // Fires only on a real change, so selecting the current stage again stays silent.
        if (notify && prevStage != stage)
        {
            if (OnMultiBuyValueChanged != null)
                OnMultiBuyValueChanged();
        }
    }
	
	#region IProfileDelegate
	public string Id 
	{
		get
		{
			return GetType().Name;
		}
	}
	
	public void SaveProfile()
	{
        DictionaryValue data = KeyValueStorage.GrabDictionary("dkc:envc");
		data.BulkClear();
        data.BulkSet("multibuy", (int)m_multiBuyStage);
		data.FinishBulk();
	}
	
	public void LoadProfile()
	{
        DictionaryValue data = null;
        KeyValueStorage.TryGetKeyValue("dkc:envc", out data);
		if (data != null)
        {
            int multiBuyStage = 0;
            data.TryGetValue("multibuy", out multiBuyStage);
            // The int is cast without a range check. SetMultiBuyStageInternal then derives the
            // count without firing the change event.
            m_multiBuyStage = (MultiBuyStages)multiBuyStage;

            SetMultiBuyStageInternal(m_multiBuyStage, false);
        }
	}
	
	public void PostLoadProfile()
	{
		// With generator (0, 0) owned, the loaded stage is announced as it is. Otherwise
		// OnPrestige resets it to X1 unless it is Max.
		if ( SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.IsGeneratorOwned(0, 0) )
        {
            if (OnMultiBuyValueChanged != null)
                OnMultiBuyValueChanged();
        }
		else
        {
            OnPrestige();
        }
    }
	#endregion
}
