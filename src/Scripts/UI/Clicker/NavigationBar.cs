/*
 * Drives the environment navigation bar: the current environment's name or an unknown placeholder,
 * the left and right arrow buttons, and the trophy icon for that environment. Initialise
 * subscribes to environment, language, prestige, raid-end and trophy events, and Shutdown removes
 * the same handlers. Most events redo the full refresh. A trophy award instead updates the icon
 * directly from the rarity it carries.
 */
using Clicker.Core;
using UnityEngine;
using UnityEngine.UI;

public class NavigationBar : MonoBehaviour, IInitialised
{
    [Header("Main bar")]

    [SerializeField]
    private Text m_environmentName;

    [SerializeField]
    private GameObject m_navigationUnknownName;

    [SerializeField]
    private DKCButton m_navigationLeftButton;

    [SerializeField]
    private DKCButton m_navigationRightButton;

    [Header("Trophies")]

    [SerializeField]
    private GameObject m_silverIcon;

    [SerializeField]
    private GameObject m_goldIcon;

    [SerializeField]
    private GameObject m_platinumIcon;

    ///<summary>
    /// Initialise Navigation Bar On GameScene
    ///</summary>
    public void Initialise()
    {
        SingletonInstance<EnvironmentManager>.Instance.OnEnvironmentIndexChanged += RefreshUI;
        MelriLor.Localisation.Localisation.OnLanguageChangedEvent += RefreshUI;
        ManagerCollection.Get<PrestigeManager>().OnPrestigeVisualPass += RefreshUI;
        ManagerCollection.Get<RaidManager>().OnRaidEnded += RefreshUIAfterRaid;
        ManagerCollection.Get<TrophyManager>().OnTrophyEarned += HandleTrophyEarned;
        RefreshUI();
    }

    public void Shutdown()
    {
        SingletonInstance<EnvironmentManager>.Instance.OnEnvironmentIndexChanged -= RefreshUI;
        MelriLor.Localisation.Localisation.OnLanguageChangedEvent -= RefreshUI;
        ManagerCollection.Get<PrestigeManager>().OnPrestigeVisualPass -= RefreshUI;
        ManagerCollection.Get<RaidManager>().OnRaidEnded -= RefreshUIAfterRaid;
        ManagerCollection.Get<TrophyManager>().OnTrophyEarned -= HandleTrophyEarned;
    }

    private void RefreshUI()
    {
        RefreshNavigationUI();
        RefreshTrophyUI();
    }

    private void RefreshUIAfterRaid(Raid raid)
    {
        RefreshUI();
    }

    private void HandleTrophyEarned(CurrencyGeneratorGroup currencyGeneratorGroup, CurrencyGeneratorRarity rarity,
        CurrencyGeneratorRarity lowestRarity)
    {
        // Trophies earned for other environments are ignored. For the current one, the icon uses
        // the event's lowest rarity without asking TrophyManager again.
        if (currencyGeneratorGroup.Index == EnvironmentManager.CurrentEnvironmentIndex)
        {
            RefreshTrophyUI(lowestRarity);
        }
    }

    private void RefreshNavigationUI()
    {
        int currentEnvironmentIndex = EnvironmentManager.CurrentEnvironmentIndex;
        CurrencyGeneratorManager cgManager = ManagerCollection.Get<CurrencyGeneratorManager>();

        // show environment name if unlocked, otherwise unknown
        if (currentEnvironmentIndex <= cgManager.GeneratorGroupsUnlocked)
        {
            // The index is compared with the unlocked group count using <=, so with 2 groups
            // unlocked, indices up to and including 2 show their name.
            m_environmentName.SetVisible(true);
            m_navigationUnknownName.SetVisible(false);
            m_environmentName.SetLocalisedText(LocalisationStrings.GetLocationNameNumbered(
                EnvironmentManager.CurrentEnvironmentIndex));
        }
        else
        {
            m_environmentName.SetVisible(false);
            m_navigationUnknownName.SetVisible(true);
        }

        // reset button states
        m_navigationLeftButton.SetState(DKCButton.ButtonStates.Normal);
        // Both arrows go back to Normal first, so a CTA from an earlier refresh does not stay once
        // the raid ends or the player reaches the raided environment.
        m_navigationRightButton.SetState(DKCButton.ButtonStates.Normal);

        int maxEnvironmentIndex = cgManager.MaxGeneratorGroups;
        // highlight button if player needs to get back to raid
        Audit raidedAudit = ManagerCollection.Get<RaidManager>().GetCurrentAudit();
        // A CTA is set only while a raid is in progress in an environment other than the one
        // shown.
        if (RaidManager.IsRaiding(raidedAudit))
        {
            int raidedEnvironmentIndex = raidedAudit.Environment.Index;
            if (raidedEnvironmentIndex != currentEnvironmentIndex)
            {
                // Wrapping step counts between the two indices: the first counts from the current
                // index down to the raided one, the second from the current index up to it. With 5
                // environments, current 2 and raided 1, these give (2-1+5)%5 = 1 and (5-2+1)%5 =
                // 4, so the left button gets the CTA; a tie also favours left.
                int distanceRight = (currentEnvironmentIndex - raidedEnvironmentIndex +
                    maxEnvironmentIndex) % maxEnvironmentIndex;
                int distanceLeft = (maxEnvironmentIndex - currentEnvironmentIndex +
                    raidedEnvironmentIndex) % maxEnvironmentIndex;
                if (distanceRight <= distanceLeft)
                {
                    m_navigationLeftButton.SetState(DKCButton.ButtonStates.CTA);
                }
                else
                {
                    m_navigationRightButton.SetState(DKCButton.ButtonStates.CTA);
                }
            }
        }
    }

    private void RefreshTrophyUI()
    {
        int currentEnvironmentIndex = EnvironmentManager.CurrentEnvironmentIndex;
        TrophyManager trophyManager = ManagerCollection.Get<TrophyManager>();
        // Asks TrophyManager for the current environment's trophy and sends it through the same
        // icon logic the trophy event uses.
        RefreshTrophyUI(trophyManager.GetCurrentTrophyForEnvironment(currentEnvironmentIndex));
    }

    private void RefreshTrophyUI(CurrencyGeneratorRarity lowestRarity)
    {
        // Silver and Gold need an exact match, while Platinum and any rarity ordered after it
        // share the platinum icon; values matching none of these hide all three.
        m_silverIcon.SetActive(lowestRarity == CurrencyGeneratorRarity.Silver);
        m_goldIcon.SetActive(lowestRarity == CurrencyGeneratorRarity.Gold);
        m_platinumIcon.SetActive(lowestRarity >= CurrencyGeneratorRarity.Platinum);
    }
}
