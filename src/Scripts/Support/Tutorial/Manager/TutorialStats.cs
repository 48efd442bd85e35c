/*
 * Counts generator purchases since the tutorial last reset the count, and keeps that count in the
 * saved profile. Initialise registers with the profile and subscribes to purchase events, and
 * Shutdown undoes both, so the two calls must be paired. Each purchase adds its count and queues a
 * save, and ResetCount zeroes the count and also queues a save.
 */
using Clicker.Core;
using MelriLor.Core;
using MelriLor.Core.Storage;



public class TutorialStats : IProfileDelegate, IInitialised
{
	int m_upgradesSinceLastStep;
	
	// IInitialised
    public void Initialise()
    {
	    SingletonInstance<Profile>.Instance.Register(this);
	    ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased += OnGeneratorPurchased;
    }

	// IInitialised
    public void Shutdown()
    {
	    SingletonInstance<Profile>.Instance.Deregister(this);
	    ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased -= OnGeneratorPurchased;
    }

	void OnGeneratorPurchased(CurrencyGenerator generator, int count)
	{
		// Adds the event's count rather than 1, so a purchase reported with count 5 raises the
		// total by 5.
		m_upgradesSinceLastStep += count;
	    SingletonInstance<Profile>.Instance.QueueSave(this);
	}
    
    // IProfileDelegate
    public string Id => GetType().Name;

	// IProfileDelegate
    public void SaveProfile()
    {
	    KeyValueStorage.SetValue("Tutorial.UpgradesSinceLastStep", m_upgradesSinceLastStep);
    }

	// IProfileDelegate
    public void LoadProfile()
    {
	    // Reads back the key that SaveProfile writes and casts the stored value to int.
	    m_upgradesSinceLastStep = (int)KeyValueStorage.GetValue("Tutorial.UpgradesSinceLastStep", 0);
    }

	// IProfileDelegate
    public void PostLoadProfile()
    {
    }
    
    public int UpgradesSinceLastStep => m_upgradesSinceLastStep;

    public void ResetCount()
    {
	    m_upgradesSinceLastStep = 0;
    	SingletonInstance<Profile>.Instance.QueueSave(this);
    }
}
