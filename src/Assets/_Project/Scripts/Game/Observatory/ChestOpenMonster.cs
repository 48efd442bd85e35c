using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A monster won from a chest, in the chest summary: "new" title for a new hire, the copies won and the level it reaches.
/// </summary>
public class ChestOpenMonster : MonoBehaviour
{
    [SerializeField] private Text m_titleText;
    [SerializeField] private Text m_quantityText;
    [SerializeField] private MonsterFrameDisplay m_frameDisplay;
    [SerializeField] private CollectableFramePopulator m_monsterRarity;
    [SerializeField] private CollectableDuplicateDisplay m_duplicateDisplay;

    public void ShowMonster(CharacterReward reward, bool isNewHire)
    {
        Defender defender = ManagerCollection.Get<CharacterManager>().GetDefenderByStringId(reward.ID) as Defender;
        if (defender == null)
        {
            DKCLog.Error("ChestOpenMonster: no monster with id {0}", reward.ID);
            return;
        }

        m_titleText.gameObject.SetActive(isNewHire);
        if (isNewHire)
        {
            if (defender.Definition.Rarity != Rarity.Common)
            {
                m_titleText.SetLocalisedText("NEW_MONSTER_SPECIAL",
                    Localisation.Instance.Translate(LocalisationStrings.GetRarity(defender.Definition.Rarity)));
            }
            else
            {
                m_titleText.SetLocalisedText("NEW_MONSTER");
            }
        }

        m_quantityText.text = "x" + reward.Duplicates;

        int levels = reward.Type == CharacterRewardType.NewHire ? reward.Levels : reward.Levels - defender.Level;
        m_frameDisplay.SetDefender(defender, defender.Level + levels);
        m_monsterRarity.Populate(defender);
        m_duplicateDisplay.gameObject.SetActive(true);
        m_duplicateDisplay.Initialise(defender, reward.Duplicates);
    }
}
