using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end of an audit (a raid on the player's dungeon): whether the monsters held, how many raiders fell,
/// the gold the raiders got away with, and the chest won for holding.
/// </summary>
public class RaidSummaryScreen : Popup
{
    /// <summary>
    /// What an audit came to, taken when it ends.
    /// </summary>
    public class Result
    {
        public bool Defended;
        public int RaidersDefeated;
        public int RaidersTotal;
        public double CurrencyLost;
        public Chest _Chest;

        public Chest Chest
        {
            get { return _Chest; }
        }

        public bool PlayerSucceeded()
        {
            return Defended;
        }
    }

    [SerializeField]
    private Text m_titleText = null;

    [SerializeField]
    private Text m_raidersDefeatedText = null;

    [SerializeField]
    private GameObject m_currencyLostContainer = null;

    [SerializeField]
    private Text m_currencyLostText = null;

    [SerializeField]
    private GameObject m_chestContainer = null;

    [SerializeField]
    private Image m_chestImage = null;

    public static Result GetResult(Audit raid)
    {
        Result result = new Result();
        result.Defended = raid.IsDefeated();
        result.RaidersTotal = raid.RaidingParty != null ? raid.RaidingParty.TotalRaiderCount : 0;
        result.RaidersDefeated = raid.RaidingParty != null ? raid.RaidingParty.DeadRaiders.Count : 0;
        result.CurrencyLost = raid.CurrencyLost;
        return result;
    }

    public void Populate(Result result, Chest chest)
    {
        bool defended = result.PlayerSucceeded();

        if (m_titleText != null)
        {
            m_titleText.SetLocalisedText(defended ? "RAID_SUMMARY_DEFENDED" : "RAID_SUMMARY_RAIDED");
        }

        if (m_raidersDefeatedText != null)
        {
            m_raidersDefeatedText.text = string.Format("{0}/{1}", result.RaidersDefeated, result.RaidersTotal);
        }

        bool lostCurrency = result.CurrencyLost > 0.0;
        if (m_currencyLostContainer != null)
        {
            m_currencyLostContainer.SetActive(lostCurrency);
        }
        if (lostCurrency && m_currencyLostText != null)
        {
            m_currencyLostText.text = "-<img=soft/>" + result.CurrencyLost.CurrencyToString(2);
        }

        bool showChest = defended && chest != null;
        if (m_chestContainer != null)
        {
            m_chestContainer.SetActive(showChest);
        }
        if (showChest && m_chestImage != null)
        {
            m_chestImage.sprite = ManagerCollection.Get<ChestManager>().Visuals.GetClosedSpriteForChestType(chest.Definition.Type);
        }

        ManagerCollection.Get<SoundManager>().PlaySoundType(defended ? SFXAudioKey.RaidAIVictory : SFXAudioKey.RaidAIDefeat);
    }

    //Called By Button
    public void ContinuePressed()
    {
        Close();
    }
}
