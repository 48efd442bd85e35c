using System.Collections.Generic;

/// <summary>
/// A chest being given to the player: its definition and the contents rolled from its reward (or given directly),
/// each with the economy context it is tracked under, and the offer it was bought through.
/// </summary>
public class Chest
{
    private ChestDefinition m_definition;
    private List<RewardContent> m_contents = new List<RewardContent>();
    private List<EconomyTracking.Context> m_contexts = new List<EconomyTracking.Context>();
    private bool m_isCollected;

    public Chest(ChestDefinition definition)
    {
        m_definition = definition;
        IsSaveable = true;
    }

    public ChestDefinition Definition
    {
        get { return m_definition; }
    }

    public LimitedTimeOffer Offer { get; set; }

    // Whether the chest may be kept in the profile until it is opened
    public bool IsSaveable { get; set; }

    public List<RewardContent> Contents
    {
        get { return m_contents; }
    }

    public bool HasContents
    {
        get { return m_contents.Count > 0; }
    }

    public bool IsCollected
    {
        get { return m_isCollected; }
    }

    public EconomyTracking.Context GetContext(int contentIndex)
    {
        return m_contexts[contentIndex];
    }

    public void AddContent(RewardContent content, EconomyTracking.Context context)
    {
        if (content != null)
        {
            m_contents.Add(content);
            m_contexts.Add(context);
        }
    }

    // Rolls the contents from the chest's reward (with the offer's featured collectable), unless it already has contents
    public void CreateChestContents(EconomyTracking.Context context, LimitedTimeOffer offer)
    {
        if (offer != null)
        {
            Offer = offer;
        }
        if (HasContents || string.IsNullOrEmpty(m_definition.RewardID))
        {
            return;
        }

        const Clicker.Core.MultiplierTypes multipliers = Clicker.Core.MultiplierTypes.OnlineSpellOrTrophy;
        RewardContent content = ManagerCollection.Get<RewardManager>().CreateRewardContents(m_definition.RewardID, multipliers, Offer);
        AddContent(content, context);
    }

    // All the contents in one
    public RewardContent GetCombinedContent()
    {
        RewardContent combined = new RewardContent();
        for (int i = 0; i < m_contents.Count; i++)
        {
            combined.AddContents(m_contents[i]);
        }
        return combined;
    }

    public void MarkCollected()
    {
        m_isCollected = true;
    }
}
