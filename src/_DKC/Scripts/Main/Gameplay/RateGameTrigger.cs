/*
 * Fires the rate-game popup trigger when the player buys the generator group whose index matches
 * the configured environment index. Initialise subscribes to the CurrencyGeneratorManager purchase
 * event, Shutdown removes it, and the base PopupTrigger handles OnTriggerHit.
 */
using Clicker.Core;
using UnityEngine;

public class RateGameTrigger : PopupTrigger, IInitialised
{
    [SerializeField]
    [Tooltip("which environment do we trigger the rate game on")]
    private int m_environmentIndex;

    protected override string TriggerProfileName{ get { return "RateGameTriggerCount"; } }

    protected override PopupType PopupType{ get { return PopupType.RateGame; } }

    public void Initialise()
    {
        CurrencyGeneratorManager generatorManager = ManagerCollection.Get<CurrencyGeneratorManager>();
        if(generatorManager != null)
        {
            generatorManager.OnGeneratorGroupPurchased += OnEnvironmentPurchased;
        }
    }

    public void Shutdown()
    {
        CurrencyGeneratorManager generatorManager = ManagerCollection.Get<CurrencyGeneratorManager>();
        if(generatorManager != null)
        {
            generatorManager.OnGeneratorGroupPurchased -= OnEnvironmentPurchased;
        }
    }

    private void OnEnvironmentPurchased(int index)
    {
        // Purchases of any other group are ignored; for example, index 2 with m_environmentIndex 1
        // returns early.
        if(m_environmentIndex != index)
        {
            return;
        }

        OnTriggerHit();
    }
}
