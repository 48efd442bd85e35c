/*
 * Holds one named set of feature switches and numeric limits, edited in the inspector and read at
 * runtime only through getters. RestrictionsManager picks the entry whose ID is "default" from
 * RestrictionsDatabase. The headers only group fields in the inspector and do not change how
 * values are read.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class RestrictionsDefinition : DatabaseDefinition
{
    /// <summary>
    /// Returned through ID, the string the database uses to find this definition.
    /// </summary>
    [SerializeField]
    private string m_id;

    [Header("App")]
    [SerializeField]
    private bool m_enableGooglePlayGames;
    [SerializeField]
    private bool m_enableIAP;
    [SerializeField]
    private bool m_enableSubscriptionIAPs;
    [SerializeField]
    private bool m_enableXPromo;
    [SerializeField]
    private bool m_enableExternalLinks;
    [SerializeField]
    private bool m_enableAllSocialNetworks;
    [SerializeField]
    private bool m_enableHashtag;

    /// <summary>
    /// FormerlySerializedAs on the two IVI fields lets data saved under the older names m_enableIVI
    /// and m_enableFreeIVI load into the renamed fields.
    /// </summary>
    [Header("IVI")]
    [SerializeField]
    [Tooltip("Enable / completely disable IVI features.")]
    [FormerlySerializedAs("m_enableIVI")]
    private bool m_enableIncentives;
    [SerializeField]
    [Tooltip("Spend gems rather than watching videos for IVI features.")]
    [FormerlySerializedAs("m_enableFreeIVI")]
    private bool m_replaceIVIWithPremiumCurrency;

    [Header("Limited Time Events")]
    [SerializeField]
    private bool m_enableLimitedTimeEventPopups;
    [SerializeField]
    private bool m_enableLimitedTimeEventInStore;
    [SerializeField]
    private bool m_enableLimitedTimeEventIcons;

    [Header("Sound and Music")]
    [SerializeField]
    private bool m_enableMusicWithLyrics;

    [SerializeField]
    private bool m_enablePSASystem;
  
    [Header("Gacha")]
    [SerializeField]
    [Tooltip("0 for infinite")]
    private int m_gachaLimit;

    /// <summary>
    /// WheelCapManager copies WheelLimit into its cap, where a value of 0 leaves IsCapEnabled false
    /// and so no limit applies.
    /// </summary>
    [SerializeField]
    [Tooltip("0 for infinite")]
    private int m_wheelLimit;

    [SerializeField]
    private double m_additionalCurrencyMultiplier;

    [SerializeField]
    private int m_startingPremiumCurrency;

    [Header("Settings")]
    [SerializeField]
    private bool m_showInboxTabUI;
    [SerializeField]
    private bool m_showSocialButtonsUI;
    [SerializeField]
    private bool m_showSelectLanguageButtonUI;
    [SerializeField]
    private bool m_showMoreGamesButtonUI;
    [SerializeField]
    private bool m_showTermsButtonUI;
    [SerializeField]
    private bool m_showSupportButtonUI;
    [SerializeField]
    private bool m_showPromoCodeButtonUI;


    [Header("China specific")]
    [SerializeField]
    private bool m_useChineseSplashScreen;

    [SerializeField]
    private bool m_useChineseWordFilter;

    [SerializeField]
    private bool m_useChineseInboxMessages;

    [SerializeField]
    private bool m_useAlternatePrestigeAnimation;

    /// <summary>
    /// Overrides the DatabaseDefinition ID with the serialized m_id, so changing m_id in the data
    /// changes which lookups find this entry.
    /// </summary>
    public override string ID { get { return m_id; } }

    /// <summary>
    /// RestrictionsManager passes this flag into its Google Play services check and also requires
    /// it to be true for IsGooglePlayGamesServicesAvailable.
    /// </summary>
    public bool EnableGooglePlayGames { get { return m_enableGooglePlayGames; } }

    public bool EnableIAP { get { return m_enableIAP; } }

    public bool EnableSubscriptionIAPs { get { return m_enableSubscriptionIAPs; } }

    public bool EnableXPromo { get { return m_enableXPromo; } }

    public bool EnableExternalLinks { get { return m_enableExternalLinks; } }

    public bool EnableAllSocialNetworks { get { return m_enableAllSocialNetworks; } }

    public bool EnableHashtag { get { return m_enableHashtag; } }

    public bool EnableIncentives { get { return m_enableIncentives; } }

    public bool ReplaceIVIWithPremiumCurrency { get { return m_replaceIVIWithPremiumCurrency; } }

    public bool EnableLimitedTimeEventPopups { get { return m_enableLimitedTimeEventPopups; } }

    public bool EnableLimitedTimeEventInStore { get { return m_enableLimitedTimeEventInStore; } }

    public bool EnableLimitedTimeEventIcons { get { return m_enableLimitedTimeEventIcons; } }

    public bool EnablePSASystem { get { return m_enablePSASystem; } }

    public bool EnableMusicWithLyrics { get { return m_enableMusicWithLyrics; } }

    public int GachaLimit { get { return m_gachaLimit; } }

    public int WheelLimit { get { return m_wheelLimit; } }

    /// <summary>
    /// Stored as set in the inspector; no range is enforced on it or on the currency multiplier
    /// here.
    /// </summary>
    public int StartingPremiumCurrency { get { return m_startingPremiumCurrency; } }

    public double AdditionalCurrencyMultiplier { get { return m_additionalCurrencyMultiplier; } }

    public bool ShowInboxTabUI { get { return m_showInboxTabUI; } }

    public bool ShowSocialButtonsUI { get { return m_showSocialButtonsUI; } }

    public bool ShowSelectLanguageButtonUI { get { return m_showSelectLanguageButtonUI; } }

    public bool ShowMoreGamesButtonUI { get { return m_showMoreGamesButtonUI; } }

    public bool ShowTermsButtonUI { get { return m_showTermsButtonUI; } }

    public bool ShowSupportButtonUI { get { return m_showSupportButtonUI; } }

    public bool ShowPromoCodeButtonUI { get { return m_showPromoCodeButtonUI; } }

    public bool UseChineseSplashScreen { get { return m_useChineseSplashScreen; } }

    public bool UseChineseWordFilter { get { return m_useChineseWordFilter; } }

    public bool UseChineseInboxMessages { get { return m_useChineseInboxMessages; } }

    public bool UseAlternatePrestigeAnimation { get { return m_useAlternatePrestigeAnimation; } }
}
