/// <summary>
/// Counts owned spell cards and is met as soon as that count reaches the required number.
/// </summary>
public class SpellCardsOwnedCondition : TutorialCondition
{
    private int m_requiredCount = -1;

    public SpellCardsOwnedCondition(int requiredCount)
    {
        m_requiredCount = requiredCount;
    }

    public override bool IsConditionMet()
    {
        int ownedCount = 0;
        var spellCards = ManagerCollection.Get<SpellCardManager>().SpellCards;
        for (int i = 0; i < spellCards.Count; ++i)
        {
            if (!spellCards[i].IsOwned)
            {
                continue;
            }

            ownedCount++;
            // The check runs only after a card is counted, so even a requirement of zero needs one
            // owned card.
            if (ownedCount >= m_requiredCount)
            {
                return true;
            }
        }

        return false;
    }
}
