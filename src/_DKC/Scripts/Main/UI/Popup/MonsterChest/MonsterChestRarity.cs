using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how many collectables of one rarity a chest gives ("x2", "x1-3"); hidden when it gives none.
/// </summary>
public class MonsterChestRarity : MonoBehaviour
{
    [SerializeField]
    private Rarity m_rarity = Rarity.Common;

    [SerializeField]
    private Text m_countText;

    public void Initialise(ChestDefinition definition)
    {
        RewardDefinition reward = definition != null ? ManagerCollection.Get<RewardManager>().FindReward(definition.RewardID) : null;
        if (reward == null)
        {
            Hide();
            return;
        }

        int minimum = 0;
        int maximum = 0;
        AddOptions(reward.CreateListOfCharacterRewardOptions(), ref minimum, ref maximum);
        AddOptions(reward.CreateListOfTrapRewardOptions(), ref minimum, ref maximum);
        AddOptions(reward.CreateListOfSpellRewardOptions(), ref minimum, ref maximum);

        if (maximum <= 0)
        {
            Hide();
            return;
        }

        if (m_countText != null)
        {
            m_countText.text = minimum == maximum ? string.Format("x{0}", maximum) : string.Format("x{0}-{1}", minimum, maximum);
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // Guaranteed options (chance of 1 or more) count towards the minimum; any option that can drop counts towards the maximum.
    private void AddOptions(List<RewardDefinition.CharacterRewardOption> options, ref int minimum, ref int maximum)
    {
        for (int i = 0; i < options.Count; i++)
        {
            RewardDefinition.CharacterRewardOption option = options[i];
            if (option.Rarity != m_rarity || option.Chance <= 0f)
            {
                continue;
            }

            minimum += Mathf.FloorToInt(option.Chance) * option.MinDuplicates;
            maximum += option.MaxDuplicates;
        }
    }
}
