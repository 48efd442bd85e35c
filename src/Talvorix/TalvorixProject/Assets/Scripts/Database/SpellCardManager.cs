using System;
using System.Collections.Generic;
using Clicker.Core;
using UnityEngine;

/// <summary>
/// Loads the spell card data and holds the player's spell cards and their collection state.
/// </summary>
public class SpellCardManager : MonoBehaviour, IInitialised, IDataLoadable, IProfileDelegate, IUpdatable, ICollectableManager
{
    private SpellCardDatabase m_spellCardDatabase;
    private SpellCardLevelDatabase m_levelDatabase;
    private SpellCardUnlockDatabase m_unlockDatabase;
    private SpellCardVisualDatabase m_visualDatabase;

    private List<SpellCard> m_spellCards = new List<SpellCard>();
    private Dictionary<string, SpellCard> m_spellCardsById = new Dictionary<string, SpellCard>();

    public event Action OnNewStatusChanged;

    // A spell card was levelled up, with its new level
    public event Action<SpellCard, int> OnSpellCardPurchased;

    public string Id
    {
        get { return GetType().Name; }
    }

    public List<SpellCard> SpellCards
    {
        get { return m_spellCards; }
    }

    // A newly bought location makes its spell cards obtainable
    public void Initialise()
    {
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (generators != null)
        {
            generators.OnGeneratorGroupPurchased += UnlockStartingSpellCards;
        }
    }

    public void Shutdown()
    {
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (generators != null)
        {
            generators.OnGeneratorGroupPurchased -= UnlockStartingSpellCards;
        }
    }

    #region Data

    public void LoadData(IDataLoader loader)
    {
        loader.Load<SpellCardDatabase>(SpellCardDatabase.ResourcesDataFile, ref m_spellCardDatabase);
        loader.Load<SpellCardLevelDatabase>(SpellCardLevelDatabase.ResourcesDataFile, ref m_levelDatabase);
        loader.Load<SpellCardUnlockDatabase>(SpellCardUnlockDatabase.ResourcesDataFile, ref m_unlockDatabase);
        loader.Load<SpellCardVisualDatabase>(SpellCardVisualDatabase.ResourcesDataFile, ref m_visualDatabase);

        ResetSpellEffects();
        m_spellCards.Clear();
        m_spellCardsById.Clear();

        if (m_spellCardDatabase == null)
        {
            return;
        }
        for (int i = 0; i < m_spellCardDatabase.Count; i++)
        {
            SpellCardDefinition definition = m_spellCardDatabase[i];
            if (!definition.CanBeOwned || m_spellCardsById.ContainsKey(definition.ID))
            {
                continue;
            }

            SpellCardVisualDefinition visuals = m_visualDatabase != null ? m_visualDatabase.FindVisualDefinition(definition.ID) : null;
            SpellCardUnlockDefinition unlock = m_unlockDatabase != null ? m_unlockDatabase.GetDefinitionByStringId(definition.ID, false) : null;
            SpellCard spellCard = new SpellCard(this, definition, visuals, unlock);
            m_spellCards.Add(spellCard);
            m_spellCardsById.Add(definition.ID, spellCard);
        }
    }

    public SpellCardLevelDefinition GetLevelData(int level)
    {
        return m_levelDatabase != null ? m_levelDatabase.GetDataForLevel(level) : null;
    }

    #endregion

    #region Collection

    public SpellCard GetSpellCardByStringId(string id)
    {
        SpellCard spellCard;
        if (id != null && m_spellCardsById.TryGetValue(id, out spellCard))
        {
            return spellCard;
        }
        return null;
    }

    public ICollectable GetCollectableById(string id)
    {
        return GetSpellCardByStringId(id);
    }

    public List<SpellCard> OwnedSpellCards()
    {
        return m_spellCards.FindAll(s => s.IsOwned);
    }

    // Unseen spell cards in the collection; only the owned ones when ownedOnly
    public int NewSpellCardCount(bool ownedOnly = false)
    {
        return CollectionState.Count(m_spellCards, c => c.IsNew && (!ownedOnly || c.IsOwned));
    }

    public int ReadyToLevelSpellCardCount()
    {
        return CollectionState.Count(m_spellCards, c => c.IsReadyToLevel);
    }

    public void MarkAllSeenInCollection()
    {
        for (int i = 0; i < m_spellCards.Count; i++)
        {
            m_spellCards[i].MarkSeen();
        }
    }

    // Makes the spell cards found in the location of this environment obtainable
    public void UnlockStartingSpellCards(int environmentIndex)
    {
        string locationId = CharacterManager.GetLocationId(environmentIndex);
        if (string.IsNullOrEmpty(locationId) || m_unlockDatabase == null)
        {
            return;
        }

        for (int i = 0; i < m_unlockDatabase.Count; i++)
        {
            SpellCardUnlockDefinition unlock = m_unlockDatabase[i];
            SpellCard spellCard = GetSpellCardByStringId(unlock.ID);
            if (spellCard != null && unlock.LocationUnlockID == locationId && spellCard.CanBeUnlocked)
            {
                spellCard.Unlock();
            }
        }
    }

    // Ends the spell cards' effects (after a PvP raid) and makes them ready to cast again
    public void ResetSpellEffects()
    {
        for (int i = 0; i < m_spellCards.Count; i++)
        {
            m_spellCards[i].ResetSpell();
        }
    }

    public void OnSpellCardAdopted(SpellCard spellCard)
    {
        CollectionState.TrackAdopted(spellCard);
        RaiseNewStatusChanged();
    }

    public void OnSpellCardLevelledUp(SpellCard spellCard)
    {
        if (OnSpellCardPurchased != null)
        {
            OnSpellCardPurchased(spellCard, spellCard.Level);
        }
        CollectionState.TrackLevelledUp(spellCard);
        RaiseNewStatusChanged();
    }

    public void RaiseNewStatusChanged()
    {
        if (OnNewStatusChanged != null)
        {
            OnNewStatusChanged();
        }
    }

    #endregion

    #region Updates

    // The spells cast by the cards (their cooldowns and ongoing effects)
    public void UpdateTime(double deltaTime)
    {
        for (int i = 0; i < m_spellCards.Count; i++)
        {
            m_spellCards[i].UpdateTime(deltaTime);
        }
    }

    public void AddTime(double deltaTime)
    {
    }

    #endregion

    #region Profile

    public void SaveProfile()
    {
        for (int i = 0; i < m_spellCards.Count; i++)
        {
            m_spellCards[i].SaveProfile();
        }
    }

    public void LoadProfile()
    {
        for (int i = 0; i < m_spellCards.Count; i++)
        {
            m_spellCards[i].LoadProfile();
        }
    }

    public void PostLoadProfile()
    {
        RaiseNewStatusChanged();
    }

    #endregion
}
