/*
 * Shows the two courier reward choices and keeps their buttons in step with the advertising mode
 * and the free-chest state. Populate is called once with the two spell and reward arrays. It fills
 * each side's label and, when that side's spell matches an entry in m_spellVisuals, its icons.
 * Update calls Refresh every frame, so the IVI, gems and free button groups and the free-chest
 * timer follow AdvertisingManager.Mode and PresentManager.ChestIsFree while the menu is open.
 * Awake caches both managers and wires the two buttons, so it must run before Populate or Refresh
 * use them.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using MelriLor.Core;
using MelriLor.UI;
using MelriLor.Localisation;

public class CourierSpellMenu : MonoBehaviour
{
    /// <summary>
    /// Pairs a spell ID with the sprite that Populate puts on a choice's icons when that side's
    /// spell has this ID.
    /// </summary>
    [System.Serializable]
    public class SpellMenuVisuals
    {
        public string SpellID;
        public Sprite SpriteIcon;
    }

    /// <summary>
    /// The three button variants for one side; Refresh turns IVIButton on in video mode and
    /// otherwise picks GemsButton or FreeButton from ChestIsFree.
    /// </summary>
    [System.Serializable]
    public class SpellButtonGroup
    {
        [SerializeField] public GameObject IVIButton = null;
        [SerializeField] public GameObject GemsButton = null;
        [SerializeField] public GameObject FreeButton = null;
    }

    // Link to left and right choice button icons.
    [SerializeField] private Image[] m_leftButtonIcons = null;
    [SerializeField] private Image[] m_rightButtonIcons = null;

    [SerializeField] private UberButton m_leftButton = null;
    [SerializeField] private UberButton m_rightButton = null;

    [SerializeField] private SmartText m_leftButtonText = null;
    [SerializeField] private SmartText m_rightButtonText = null;

    // Link to left and right choice button icons.
    [SerializeField] private SpellButtonGroup m_leftGroup = null;
    [SerializeField] private SpellButtonGroup m_rightGroup = null;

    /// <summary>
    /// Populate searches this list from start to end; if two entries share a SpellID, the later
    /// entry's sprite is the one left on the icons.
    /// </summary>
    [SerializeField] List<SpellMenuVisuals> m_spellVisuals = null;
    [SerializeField] private Text m_noThanksText = null;
    [SerializeField] private GameObject m_timerLayout = null;
    [SerializeField] private Text m_timerText = null;

    /// <summary>
    /// Refresh keeps these in step with m_noThanksText, m_timerLayout and m_timerText.
    /// </summary>
    [SerializeField] private Text m_noThanksTextPressed = null;
    [SerializeField] private GameObject m_timerLayoutPressed = null;
    [SerializeField] private Text m_timerTextPressed = null;

    // The Advertising Manager controls any ads or IAP items provided to the player.
    private AdvertisingManager m_advertisingManager;
    private PresentManager m_presentManager;

    private void Awake()
    {
        m_leftButton.onClick.AddListener(LeftButtonPressed);
        m_rightButton.onClick.AddListener(RightButtonPressed);

        m_advertisingManager = ManagerCollection.Get<AdvertisingManager>();
        m_presentManager = ManagerCollection.Get<PresentManager>();
    }

    private void Update()
    {
        Refresh();
    }

    /// <summary>
    /// Both arrays are read at indexes 0 and 1, so each needs at least two elements. For a side
    /// whose spell is null, its reward entry must be non-null, because GetDescription reads it.
    /// </summary>
    public void Populate(SpellDefinition[] spellChoices, RewardContent[] rewardChoices)
    {
        m_leftButtonText.SetText(GetDescription(0, spellChoices, rewardChoices));
        m_rightButtonText.SetText(GetDescription(1, spellChoices, rewardChoices));

        // Loop through the spell visualisation table.
        for (int i = 0; i < m_spellVisuals.Count; ++i)
        {
            // If the visual is equal to the spell, set the sprite.
            if(spellChoices[0] != null && m_spellVisuals[i].SpellID == spellChoices[0].ID)
            {
                // Only a matching spell changes the icons; a reward side, or a spell with no
                // visual entry, keeps whatever sprites the images already had.
                Sprite choiceOneSprite = m_spellVisuals[i].SpriteIcon;
                for (int j = 0; j < m_leftButtonIcons.Length; j++)
                {
                    m_leftButtonIcons[j].sprite = choiceOneSprite;
                }
            }

            if (spellChoices[1] != null && m_spellVisuals[i].SpellID == spellChoices[1].ID)
            {
                Sprite choiceTwoSprite = m_spellVisuals[i].SpriteIcon;
                for (int j = 0; j < m_rightButtonIcons.Length; j++)
                {
                    m_rightButtonIcons[j].sprite = choiceTwoSprite;
                }
            }
        }
    }

    private void Refresh()
    {
        // In RewardsRequireVideos mode only the IVI buttons are switched on; the gems, free,
        // no-thanks and timer objects keep their previous state.
        bool isIVI = m_advertisingManager.Mode == AdvertisingManager.AdvertisingMode.RewardsRequireVideos;
        m_leftGroup.IVIButton.SetActive(isIVI);
        m_rightGroup.IVIButton.SetActive(isIVI);

        if (!isIVI)
        {
            m_leftGroup.GemsButton.SetActive(!m_presentManager.ChestIsFree);
            m_leftGroup.FreeButton.SetActive(m_presentManager.ChestIsFree);
            m_rightGroup.GemsButton.SetActive(!m_presentManager.ChestIsFree);
            m_rightGroup.FreeButton.SetActive(m_presentManager.ChestIsFree);

            m_noThanksText.gameObject.SetActive(m_presentManager.ChestIsFree);
            m_timerLayout.SetActive(!m_presentManager.ChestIsFree);

            m_noThanksTextPressed.gameObject.SetActive(m_presentManager.ChestIsFree);
            m_timerLayoutPressed.SetActive(!m_presentManager.ChestIsFree);

            if (!m_presentManager.ChestIsFree)
            {
                // This runs every frame, so the countdown text updates while the menu is open.
                double timeRemaining = m_presentManager.SecondsToNextFreeChest;
                m_timerText.SetText(TimeFormatterExtensions.TimeToString(timeRemaining));
                m_timerTextPressed.SetText(TimeFormatterExtensions.TimeToString(timeRemaining));
            }
        }
    }

    // A description is an image and a number.
    private string GetDescription(int index, SpellDefinition[] spellChoices, RewardContent[] rewardChoices)
    {
        // If the spell is valid, get the name from it.
        if (spellChoices[index] != null)
        {
            // A spell side is described by the localisation helper, which is given the present
            // manager's spell caster.
            return LocalisationStrings.GetFullCourierSpellDescription(m_presentManager.SpellController.Caster, spellChoices[index]);
        }

        // Otherwise, get the reward and make an icon description.
        RewardContent content = rewardChoices[index];
        // A reward side shows its soft currency amount when that is positive and its premium
        // amount otherwise; for example, SoftCurrency 0 and PremiumCurrency 50 gives
        // "<img=premium/>50".
        if (content.SoftCurrency > 0)
        {
            return "<img=premium/>" + content.SoftCurrency;
        }

        return "<img=premium/>" + content.PremiumCurrency;
    }

    public void LeftButtonPressed()
    {
       
    }

    public void RightButtonPressed()
    {
      
    }
}
