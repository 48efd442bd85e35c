using System;
using Clicker.Core;
using UnityEngine;

/// <summary>
/// The environments' trophies: an environment's trophy is the lowest rarity among its rooms.
/// Tells when an upgrade raises a room's rarity (a trophy earned), with the environment's trophy after it.
/// </summary>
public class TrophyManager : MonoBehaviour, IInitialised
{
    private CurrencyGeneratorManager m_currencyGeneratorManager = null;

    public event Action<CurrencyGeneratorGroup, CurrencyGeneratorRarity, CurrencyGeneratorRarity> OnTrophyEarned;

    public void Initialise()
    {
        m_currencyGeneratorManager = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (m_currencyGeneratorManager != null)
        {
            m_currencyGeneratorManager.OnRoomRarityChanged += HandleRoomRarityChanged;
        }
    }

    public void Shutdown()
    {
        if (m_currencyGeneratorManager != null)
        {
            m_currencyGeneratorManager.OnRoomRarityChanged -= HandleRoomRarityChanged;
        }
    }

    public CurrencyGeneratorRarity GetCurrentTrophyForEnvironment(int environmentIndex)
    {
        CurrencyGeneratorGroup group = m_currencyGeneratorManager != null ? m_currencyGeneratorManager.GetCurrencyGeneratorGroup(environmentIndex) : null;
        return group != null ? group.LowestGeneratorRarity() : CurrencyGeneratorRarity.Bronze;
    }

    private void HandleRoomRarityChanged(CurrencyGenerator generator, CurrencyGeneratorRarity oldRarity, CurrencyGeneratorRarity newRarity)
    {
        if (newRarity <= oldRarity || generator == null || generator.List == null)
        {
            return;
        }

        CurrencyGeneratorGroup group = generator.List;
        CurrencyGeneratorRarity trophy = group.LowestGeneratorRarity();
        DKCLog.Debug("TrophyManager | Room {0} of environment {1} reached {2}; environment trophy {3}", generator.Index, group.Index, newRarity, trophy);

        if (OnTrophyEarned != null)
        {
            OnTrophyEarned(group, newRarity, trophy);
        }
    }
}
