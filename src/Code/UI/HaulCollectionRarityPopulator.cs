using UnityEngine;
using UnityEngine.UI;

using Clicker.Core;

using MelriLor.Core;
using MelriLor.Localisation;
using MelriLor.UI;
using System.Collections.Generic;

/// <summary>
/// Sums up a chest's reward as one displayed kind: premium currency, raid keys, or a collectable
/// with one rarity and a duplicate count.
/// </summary>
public class CollectionRarityPopulator : MonoBehaviour
{
    [SerializeField] private Text m_countLabel = null;
   
    [SerializeField] private Text m_typeText = null;
    [SerializeField] private LocaliseText m_typeLocalise = null;
    [SerializeField] private Image m_collectableIcon = null;
    [SerializeField] private GameObject m_collectableContainer = null;
    [SerializeField] private SmartText m_keyText = null;
    [SerializeField] private SmartText m_premiumText = null;

    private Rarity m_populatedRarity;
    public Rarity PopulatedRarity
    {
        get { return m_populatedRarity; }
    }

    private CollectableType m_populatedType;
    public CollectableType PopulatedType
    {
        get { return m_populatedType; }
    }

    private bool m_isCollectable;

    public void Populate(ChestDefinition chestDefinition)
    {
        RewardManager rewardManager = ManagerCollection.Get<RewardManager>();
        RewardDefinition reward = rewardManager.FindReward(chestDefinition.RewardID);

        // Reset on every call, because the same component can be populated again with a different
        // chest.
        m_populatedRarity = Rarity.None;
        m_populatedType = CollectableType.Unknown;
        m_isCollectable = false;
        int duplicateCount = 0;

        // Check premium currency.
        if (m_populatedType == CollectableType.Unknown && reward.PremiumCurrencyMin > 0)
        {
            // Premium currency is checked before raid keys, so a reward that has both shows only
            // premium. The Unknown test always passes here, right after the reset.
            m_populatedType = CollectableType.PremiumCurrency;
            duplicateCount = reward.PremiumCurrencyMin;
        }
        else if (m_populatedType == CollectableType.Unknown && reward.RaidKeysCurrencyMin > 0)
        {
            m_populatedType = CollectableType.RaidKeyCurrency;
            duplicateCount = reward.RaidKeysCurrencyMin;
        }
        else
        {
            // Characters, traps and spells are scanned in that order. The first option found fixes
            // both rarity and type. If there are no character options and the first trap is Rare,
            // the type becomes Trap and only Rare options count from then on.
            List<RewardDefinition.CharacterRewardOption> characterRewardOption = reward.CreateListOfCharacterRewardOptions();
            List<RewardDefinition.CharacterRewardOption> trapRewardOption = reward.CreateListOfTrapRewardOptions();
            List<RewardDefinition.CharacterRewardOption> spellRewardOption = reward.CreateListOfSpellRewardOptions();

            // Loop through analysing any choices in reward.
            for (int i = 0; i < characterRewardOption.Count; ++i)
            {
                // To find out the rarity type, get it from the first reward option.
                if (m_populatedRarity == Rarity.None)
                {
                    m_populatedRarity = characterRewardOption[i].Rarity;
                    m_populatedType = CollectableType.Monster;
                }

                // Only count the duplicates when they are the same as the rarity.
                if (characterRewardOption[i].Rarity == m_populatedRarity)
                {
                    // Only options of the fixed rarity add up. For options Rare with 2, Epic with
                    // 1 and Rare with 3, the count is 5.
                    duplicateCount += characterRewardOption[i].MinDuplicates;
                }
            }

            // Loop through analysing any choices in reward.
            for (int i = 0; i < trapRewardOption.Count; ++i)
            {
                // To find out the rarity type, get it from the first reward option.
                if (m_populatedRarity == Rarity.None)
                {
                    m_populatedRarity = trapRewardOption[i].Rarity;
                    m_populatedType = CollectableType.Trap;
                }

                // Only count the duplicates when they are the same as the rarity.
                if (trapRewardOption[i].Rarity == m_populatedRarity)
                {
                    duplicateCount += trapRewardOption[i].MinDuplicates;
                }
            }

            // Loop through analysing any choices in reward.
            for (int i = 0; i < spellRewardOption.Count; ++i)
            {
                // To find out the rarity type, get it from the first reward option.
                if (m_populatedRarity == Rarity.None)
                {
                    m_populatedRarity = spellRewardOption[i].Rarity;
                    m_populatedType = CollectableType.SpellCard;
                }

                // Only count the duplicates when they are the same as the rarity.
                if (spellRewardOption[i].Rarity == m_populatedRarity)
                {
                    duplicateCount += spellRewardOption[i].MinDuplicates;
                }
            }

            // If there are options for the player, then set it as a collectable.
            if (duplicateCount > 0)
            {
                // If every matching option has 0 minimum duplicates, the reward is not treated as
                // a collectable.
                m_isCollectable = true;
            }
        }

        // If this is a collectable, provide a visualisation and populate with results.
        if (m_isCollectable)
        {
            CollectableVisualsManager collectableVisualsManager = ManagerCollection.Get<CollectableVisualsManager>();
            RarityVisualDefinition rarityVisual = collectableVisualsManager.GetRarityByRarity(m_populatedRarity);
            m_collectableIcon.sprite = rarityVisual.DuplicateIcon;
            // In this branch duplicateCount is always above zero, so the icon is always visible
            // and the label always shows a number.
            m_collectableIcon.SetVisible(duplicateCount > 0);

            // Potentially set the count if the duplicate count is greater than one.
            if(m_countLabel != null)
            {
                m_countLabel.text = duplicateCount > 0 ? duplicateCount.ToString() : string.Empty;
            }

            // Set the description.
            string rarityString = Singleton<Localisation>.Instance.Translate(LocalisationStrings.GetRarity(m_populatedRarity));
            string typeString = string.Empty;
            // Any other type leaves the type string empty.
            switch (m_populatedType)
            {
                case CollectableType.Monster:
                    typeString = Singleton<Localisation>.Instance.Translate(LocalisationStrings.Staff);
                    break;
                case CollectableType.SpellCard:
                    typeString = Singleton<Localisation>.Instance.Translate(LocalisationStrings.Spell);
                    break;
                case CollectableType.Trap:
                    typeString = Singleton<Localisation>.Instance.Translate(LocalisationStrings.Trap);
                    break;
            }
            // The rarity is passed first and the type second.
            m_typeLocalise.Parameters = new object[] { rarityString, typeString };
            m_typeLocalise.OnLocalise();

            m_keyText.Hide();
            m_premiumText.Hide();
            m_collectableContainer.Show();
        }
        else
        {
            // Outside the collectable case, only premium and raid-key rewards update anything. Any
            // other type leaves the previous visuals in place.
            if (m_populatedType == CollectableType.PremiumCurrency)
            {
                m_keyText.Hide();
                m_collectableContainer.Hide();
                // duplicateCount holds the minimum currency amount here, not a duplicate count.
                m_premiumText.SetText(string.Format("<img=premium/> {0}", duplicateCount));
                m_premiumText.Show();
            }
            else if(m_populatedType == CollectableType.RaidKeyCurrency)
            {
                m_premiumText.Hide();
                m_collectableContainer.Hide();
                m_keyText.SetText(string.Format("<img=attack_key/> {0}", duplicateCount));
                m_keyText.Show();
            }
        }
    }

    public void SetMonsterTextColor(Color color)
    {
        m_typeText.SetColor(color);
    }
}
