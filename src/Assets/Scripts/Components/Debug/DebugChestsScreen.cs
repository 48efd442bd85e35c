/*
 * A debug tab that lists every chest as a clone of a row template and filters the rows by a
 * substring of the chest ID. The filter text is kept in key-value storage. Awake builds and caches
 * the rows once. FilterButtonPressed then shows or hides those cached rows and queues a profile
 * save. A separate coroutine generates rewards in bulk and logs each item's share of duplicates
 * next to its configured weight.
 */
using System.Collections.Generic;
using System.Text;
using MelriLor.Core.Storage;
using UnityEngine;
using UnityEngine.UI;

public class DebugChestsScreen : DebugMenuTab
{
    [SerializeField]
    private GameObject m_contentContainer = null;

    [SerializeField]
    private DebugChestItem m_template = null;

    [SerializeField]
    private InputField m_filterInput = null;

    /// <summary>
    /// Filled once in Awake with one row per chest. Filtering only changes visibility and never
    /// rebuilds the list.
    /// </summary>
    private List<DebugChestItem> m_cachedChestElements = new List<DebugChestItem>();

    public override void SaveProfile()
    {
        // The text is stored trimmed, the same way FilterButtonPressed compares it.
        KeyValueStorage.SetValue("DebugChests.FilterText", m_filterInput.text.Trim());
    }

    public override void LoadProfile()
    {
        m_filterInput.text = (string)KeyValueStorage.GetValue("DebugChests.FilterText", string.Empty);
    }

    public override void Awake()
    {
        base.Awake();

        // The template is only used as the source for clones, so hiding it keeps it out of the
        // visible list.
        m_template.Hide();

        m_cachedChestElements.Clear();
        List<Chest> chests = ManagerCollection.Get<ChestManager>().AllChests;
        for (int i = 0; i < chests.Count; i++)
        {
            Chest chest = chests[i];
            DebugChestItem item = Instantiate(m_template, m_contentContainer.transform);
            item.Populate(chest);
            // This is an ordinal, case-sensitive substring test against the loaded filter text,
            // and only matching rows get Show here.
            bool filterMatch = chest.Definition.ID.Contains(m_filterInput.text);
            if (filterMatch)
            {
                item.Show();
            }
            m_cachedChestElements.Add(item);
        }
    }

    public void _TestRewardStats()
    {
        StartCoroutine(TestRewardStatsCoroutine());
    }

    /// <summary>
    /// Generates 100000 reward contents per reward definition and logs a summary. It yields back to
    /// the frame loop along the way so the game keeps running.
    /// </summary>
    private System.Collections.IEnumerator TestRewardStatsCoroutine()
    {
        RewardManager manager = ManagerCollection.Get<RewardManager>();
        int testCount = 100000;
        List<RewardContent> rewards = new List<RewardContent>(testCount);
        foreach (RewardDefinition rewardDef in manager.RewardLookup.Values)
        {
            rewards.Clear();

            DKCLog.Debug("Generating rewards for " + rewardDef.ID);

            for (int i = 0; i < testCount; i++)
            {
                RewardContent reward = manager.CreateRewardContents(rewardDef, MultiplierTypes.OnlyOnline, null);
                rewards.Add(reward);
                // This is true at i = 0, 1000, 2000 and so on, so a definition logs progress and
                // yields 100 times over its 100000 rolls.
                if (i % 1000 == 0)
                {
                    DKCLog.Debug("Generated " + i);
                    yield return 0;
                }
            }

            DKCLog.Debug(ToString(rewards));
            yield return 0;
            break;
        }
    }

    /// <summary>
    /// Tallies duplicates per item ID and per rarity, separately for characters, traps and spells.
    /// It then prints each category as its rarity totals followed by one line per item.
    /// </summary>
    public string ToString(List<RewardContent> contents)
    {
        CharacterManager characterManager = ManagerCollection.Get<CharacterManager>();
        TrapManager trapManager = ManagerCollection.Get<TrapManager>();
        SpellCardManager spellManager = ManagerCollection.Get<SpellCardManager>();


        Dictionary<string, int> characterDupesGenerated = new Dictionary<string, int>();
        Dictionary<string, int> trapDupesGenerated = new Dictionary<string, int>();
        Dictionary<string, int> spellDupesGenerated = new Dictionary<string, int>();

        // Indexed by the integer value of Rarity, so rarities must cast to 0 through 3. Index 0 is
        // counted but the print loops below skip it.
        int[] totalsPerRarity = new int[4];
        int[] totalsPerRarityTraps = new int[4];
        int[] totalsPerRaritySpells = new int[4];
        for (int i = 0; i < contents.Count; i++)
        {
            RewardContent reward = contents[i];
            for (int j = 0; j < reward.Characters.Count; j++)
            {
                AddReward(characterDupesGenerated, totalsPerRarity, characterManager, reward.Characters[j]);
            }

            for (int j = 0; j < reward.Traps.Count; j++)
            {
                AddReward(trapDupesGenerated, totalsPerRarityTraps, trapManager, reward.Traps[j]);
            }

            for (int j = 0; j < reward.Spells.Count; j++)
            {
                AddReward(spellDupesGenerated, totalsPerRaritySpells, spellManager, reward.Spells[j]);
            }
        }

        StringBuilder sb = new StringBuilder();

        sb.AppendLine("Characters");
        for (int i = 1; i < 4; i++)
        {
            sb.Append(totalsPerRarity[i]);
            sb.Append(" ");
            sb.Append(((Rarity)i).ToString());
            sb.Append(" ");
        }
        sb.AppendLine("generated");
        foreach (KeyValuePair<string, int> reward in characterDupesGenerated)
        {
            AppendCollectableInfo(sb, reward, characterManager, totalsPerRarity);
        }
        sb.AppendLine("=================");
        sb.AppendLine("Traps");
        for (int i = 1; i < 4; i++)
        {
            sb.Append(totalsPerRarityTraps[i]);
            sb.Append(" ");
            sb.Append(((Rarity)i).ToString());
            sb.Append(" ");
        }
        sb.AppendLine("generated");
        foreach (KeyValuePair<string, int> reward in trapDupesGenerated)
        {
            AppendCollectableInfo(sb, reward, trapManager, totalsPerRarityTraps);
        }
        sb.AppendLine("=================");
        sb.AppendLine("Spells");
        for (int i = 1; i < 4; i++)
        {
            sb.Append(totalsPerRaritySpells[i]);
            sb.Append(" ");
            sb.Append(((Rarity)i).ToString());
            sb.Append(" ");
        }
        sb.AppendLine("generated");
        foreach (KeyValuePair<string, int> reward in spellDupesGenerated)
        {
            AppendCollectableInfo(sb, reward, spellManager, totalsPerRaritySpells);
        }

        return sb.ToString();
    }

    private void AddReward(Dictionary<string, int> duplicatesGenerated, int[] totalsPerRarity, ICollectableManager collectableManager, CharacterReward reward)
    {
        // Adds the reward's duplicate count to its rarity total and to its per-ID tally.
        // TryGetValue leaves value at 0 for a new ID, so two rewards of one ID with 2 and 3
        // duplicates end at 5.
        ICollectable collectable = collectableManager.GetCollectableById(reward.ID);
        totalsPerRarity[(int)collectable.Rarity] += reward.Duplicates;
        int value;
        duplicatesGenerated.TryGetValue(reward.ID, out value);
        duplicatesGenerated[reward.ID] = value + reward.Duplicates;
    }

    /// <summary>
    /// Prints an item's share of all duplicates of its rarity. For example, 250 duplicates out of a
    /// rarity total of 1000 prints 25% (250), followed by the weight that matches the item's
    /// current ownership.
    /// </summary>
    private void AppendCollectableInfo(StringBuilder sb, KeyValuePair<string, int> reward, ICollectableManager collectableManager, int[] totalDuplicatesGenerated)
    {
        ICollectable collectable = collectableManager.GetCollectableById(reward.Key);
        sb.AppendLine(
            reward.Key + ": " +
            (((float)reward.Value) / totalDuplicatesGenerated[(int)collectable.Rarity] * 100f)
            + "% (" + reward.Value + ") expected " + GetWeight(collectable) + "% (for " + OwnedString(collectable) + ")");
    }

    private static int GetWeight(ICollectable collectable)
    {
        // Owned items use their repeat weight and unowned ones use their first-time weight.
        // OwnedString labels the same choice.
        return collectable.IsOwned ? collectable.Weight : collectable.FirstTimeWeight;
    }

    private static string OwnedString(ICollectable collectable)
    {
        return collectable.IsOwned ? "repeat" : "first-time";
    }

    public void FilterButtonPressed()
    {
        // Trimmed so stray spaces in the input do not block matches.
        string filterText = m_filterInput.text.Trim();
        for (int i = 0; i < m_cachedChestElements.Count; i++)
        {
            bool filterMatch = m_cachedChestElements[i].ChestID.Contains(filterText);
            m_cachedChestElements[i].SetVisible(filterMatch);
        }

        // Queues a profile save with this tab as the source, after the visibility pass.
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }
}
