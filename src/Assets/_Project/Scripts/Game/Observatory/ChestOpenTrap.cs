/*
 * Shows one trap reward card: a new-trap title that names the rarity when it is not common, an xN
 * duplicate count, and a cell at the resulting level. The two-argument overload looks the trap up
 * by the reward's string ID.
 */
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

public class ChestOpenTrap : MonoBehaviour
{
    [SerializeField] private Text m_titleText;
    [SerializeField] private Text m_quantityText;
    [SerializeField] private ChestOpenTrapCell m_monsterCell;

    public void ShowTrap(CharacterReward reward, bool isNewHire, Trap trap)
    {
        m_titleText.gameObject.SetActive(isNewHire);
        if (isNewHire)
        {
            if (trap.Definition.Rarity != Rarity.Common)
            {
                m_titleText.SetLocalisedText("NEW_TRAP_SPECIAL",
                    Localisation.Instance.Translate(LocalisationStrings.GetRarity(trap.Definition.Rarity)));
            }
            else
            {
                m_titleText.SetLocalisedText("NEW_TRAP");
            }
        }

        m_quantityText.text = "x" + reward.Duplicates;

        if (reward.Type == CharacterRewardType.NewHire)
        {
            m_monsterCell.Initialise(trap, reward.Duplicates, reward.Levels);
        }
        else
        {
            // The cell adds trap.Level back, so a non-new reward shows reward.Levels: at level 4
            // with reward.Levels 6 this passes 2 and shows 6. A new hire shows trap.Level plus
            // reward.Levels.
            m_monsterCell.Initialise(trap, reward.Duplicates, reward.Levels - trap.Level);
        }
    }

    public void ShowTrap(CharacterReward reward, bool isNewHire)
    {
        Trap trap = ManagerCollection.Get<TrapManager>().GetTrapByStringId(reward.ID);

        ShowTrap(reward, isNewHire, trap);
    }
}
