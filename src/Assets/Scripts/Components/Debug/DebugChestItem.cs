/*
 * A debug row for one chest. Populate binds it to the chest and labels the claim button with the
 * chest's definition ID. The info button toggles a details panel. When the panel opens, it fills
 * the rarity displays and builds reward contents, which decide the monster, spell and trap icons.
 * The claim button closes the debug menu and grants the chest.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugChestItem : MonoBehaviour
{
    [SerializeField]
    private Text m_claimButtonText = null;

    [SerializeField]
    private UberButton m_infoButton = null;

    [SerializeField]
    private MonsterChestRarity[] m_rarities = null;

    [SerializeField]
    private GameObject m_infoContainer = null;

    [SerializeField]
    private GameObject m_monsterIcon = null;

    [SerializeField]
    private GameObject m_trapIcon = null;
    [SerializeField]
    private GameObject m_spellIcon = null;

    /// <summary>
    /// Set by Populate. ChestID and both button handlers read through it, so Populate must run
    /// before any of them.
    /// </summary>
    private Chest m_chest = null;

    public string ChestID
    {
        get { return m_chest.Definition.ID; }
    }

    public void Populate(Chest chest)
    {
        m_chest = chest;
        m_claimButtonText.SetText(m_chest.Definition.ID);
        m_infoContainer.SetVisible(false);
    }

    public void InfoButtonPressed()
    {
        m_infoButton.ToggleCTA();
        // The panel follows the button's toggled state, so each press flips it between open and
        // closed.
        m_infoContainer.SetVisible(m_infoButton.IsCTA);

        if (m_infoButton.IsCTA)
        {
            for (int i = 0; i < m_rarities.Length; i++)
            {
                m_rarities[i].Initialise(m_chest.Definition);
            }

            RewardManager rewardManager = ManagerCollection.Get<RewardManager>();

            RewardContent rewardContents = rewardManager.CreateRewardContents(m_chest.Definition.RewardID, MultiplierTypes.Spell | MultiplierTypes.Trophy | MultiplierTypes.Wheel | MultiplierTypes.OnlyOnline, null);

            m_monsterIcon.SetActive(rewardContents.Characters.Count > 0);
            m_spellIcon.SetActive(rewardContents.Spells.Count > 0);
            m_trapIcon.SetActive(rewardContents.Traps.Count > 0);
        }
    }

    public void ClaimButtonPressed()
    {
        ManagerCollection.Get<SceneTransitionManager>().CloseDebugMenu();
        ManagerCollection.Get<ChestRewardManager>().ObtainChest(m_chest, EconomyTracking.Context.Debug, null);
    }
}
