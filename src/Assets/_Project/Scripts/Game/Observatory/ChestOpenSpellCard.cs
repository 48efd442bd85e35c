using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A spell card won from a chest, in the chest summary: "new" title for a new card, the copies won and the level it reaches.
/// </summary>
public class ChestOpenSpellCard : MonoBehaviour
{
    [SerializeField] private Text m_titleText;
    [SerializeField] private Text m_quantityText;
    [SerializeField] private SpellCardFrameDisplay m_frameDisplay;
    [SerializeField] private CollectableFramePopulator m_spellCardRarity;
    [SerializeField] private CollectableDuplicateDisplay m_duplicateDisplay;

    public void ShowSpellCard(CharacterReward reward, bool isNewCard)
    {
        SpellCard spellCard = ManagerCollection.Get<SpellCardManager>().GetSpellCardByStringId(reward.ID);
        if (spellCard == null)
        {
            DKCLog.Error("ChestOpenSpellCard: no spell card with id {0}", reward.ID);
            return;
        }

        m_titleText.gameObject.SetActive(isNewCard);
        if (isNewCard)
        {
            if (spellCard.Definition.Rarity != Rarity.Common)
            {
                m_titleText.SetLocalisedText("NEW_SPELL_CARD_SPECIAL",
                    Localisation.Instance.Translate(LocalisationStrings.GetRarity(spellCard.Definition.Rarity)));
            }
            else
            {
                m_titleText.SetLocalisedText("NEW_SPELL_CARD");
            }
        }

        m_quantityText.text = "x" + reward.Duplicates;

        int levels = reward.Type == CharacterRewardType.NewHire ? reward.Levels : reward.Levels - spellCard.Level;
        m_frameDisplay.SetSpellCard(spellCard, spellCard.Level + levels);
        m_spellCardRarity.Populate(spellCard);
        m_duplicateDisplay.gameObject.SetActive(true);
        m_duplicateDisplay.Initialise(spellCard, reward.Duplicates);
    }
}
