/*
 * A settings tab showing the version and player ID, with buttons for language, support, legal
 * pages, subscriptions, social pages and more games. OnEnable fills the texts and hides or shows
 * the button containers from the RestrictionsManager flags. Restore subscribes to static
 * StoreManager events, and both the finished and failed handlers remove all three listeners. The
 * Facebook button tries an app URL first and falls back to the web page unless OnApplicationPause
 * shows the app was left within a second.
 */
using System;
using System.Collections;
using MelriLor;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using MelriLor.Store;
using UnityEngine;
using UnityEngine.UI;

public class SettingsTab : MonoBehaviour
{
    [SerializeField]
    private Text m_versionText;

    [SerializeField]
    private Text m_melrilorIdText;

    [SerializeField]
    private Text m_networkText;

    [SerializeField]
    private GameObject m_languageButtonContainer;

    [SerializeField]
    private GameObject m_termsButtonContainer;

    [SerializeField]
    private GameObject m_supportButtonContainer;

    [SerializeField]
    private GameObject m_manageSubscriptionsButtonContainer;

    [SerializeField]
    private GameObject m_restorePurchasesButtonContainer;

    [SerializeField]
    private GameObject m_twitterButtonContainer;

    [SerializeField]
    private GameObject m_facebookButtonContainer;

    [SerializeField]
    private GameObject m_moreGamesButtonContainer;

    [SerializeField]
    private GameObject m_promoCodeButtonContainer;

    [SerializeField]
    private GameObject m_facebookIcon;

    [SerializeField]
    private GameObject m_facebookSpinner;

    [SerializeField]
    private GameObject m_claimAllButton;

    /// <summary>
    /// Kept so the load callback can hide the same web view.
    /// </summary>
    private WebView m_webView;

    /// <summary>
    /// Set by OnApplicationPause; tells OpenFacebookApp whether the app URL took the player away.
    /// </summary>
    private bool m_leftApp;
    /// <summary>
    /// Reset at each restore and set by any purchase success that arrives while restoring.
    /// </summary>
    private bool m_purchaseOccured;

    private void OnEnable()
    {
        int configVersion = ManagerCollection.Get<OnlineServiceManager>().RemoteConfigManager.ConfigVersion;
        // The version shows as the app version plus the remote config version, for example 1.4.0
        // (27).
        m_versionText.SetLocalisedText(LocalisationStrings.Version, string.Format("{0} ({1})", Application.version, configVersion));

        Int64 pCubedID = App.LoadedPCubedID;
        // A zero or negative ID leaves the text empty.
        if(pCubedID > 0)
        {
            m_melrilorIdText.text = pCubedID.ToString();
        }
        else
        {
            m_melrilorIdText.text = string.Empty;
        }

        RestrictionsManager restrictions = ManagerCollection.Get<RestrictionsManager>();

        if(!restrictions.Restrictions.ShowSelectLanguageButtonUI)
        {
            // Hide only switches containers off here, while the subscription and promo containers
            // use SetVisible and follow their flag both ways.
            m_languageButtonContainer.Hide();
        }

        if(!restrictions.Restrictions.ShowSocialButtonsUI)
        {
            m_facebookButtonContainer.Hide();
            m_twitterButtonContainer.Hide();
        }

        if(!restrictions.Restrictions.ShowTermsButtonUI)
        {
            m_termsButtonContainer.Hide();
        }

        if(!restrictions.Restrictions.ShowSupportButtonUI)
        {
            m_supportButtonContainer.Hide();
        }

        bool subscriptionsEnabled = restrictions.Restrictions.EnableSubscriptionIAPs;
        m_manageSubscriptionsButtonContainer.SetVisible(subscriptionsEnabled);
        m_restorePurchasesButtonContainer.SetVisible(subscriptionsEnabled);

        if(!restrictions.Restrictions.ShowMoreGamesButtonUI)
        {
            m_moreGamesButtonContainer.Hide();
        }

        m_promoCodeButtonContainer.SetVisible(restrictions.Restrictions.ShowPromoCodeButtonUI);

        m_claimAllButton.SetActive(false);
    }

#region Buttons
    public void OnLanguage()
    {
        ManagerCollection.Get<SceneTransitionManager>().ShowPopup(PopupType.LanguageSelection);
    }

    public void OnGFX()
    {
    }

    public void OnSupport()
    {
        OpenSupport();
    }

    /// <summary>
    /// Static, so it needs no tab instance. It returns without opening anything when there is no
    /// user service or current user.
    /// </summary>
    public static void OpenSupport()
    {
        UserService userService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<UserService>();
        if(userService == null || userService.CurrentUser == null)
        {
            return;
        }

        String playerID = userService.CurrentUser.PCubedID.ToString();
        string unknown = "unknown";

        string url = Links.CustomerSupport();

        // Appends the player ID, uptime and advertising ID as query parameters, and sends the
        // memory fields as unknown. Uptime is seconds since startup rounded by Convert.ToInt64, so
        // 95.6 becomes 96.
        url += string.Format("&currentid={0}&memused={1}&memfree={2}&totalmemused={3}&uptime={4}&advertisingid={5}",
            playerID,
            unknown,
            unknown,
            unknown,
            Convert.ToInt64(Time.realtimeSinceStartup),
            Parameters.AdvertisingID);

        Application.OpenURL(url);
    }

    public void OnPromoCode()
    {
    }

    public void OnFAQ()
    {
        Application.OpenURL("http://links.example/dkc/faq");
    }

    public void OnTermsAndServices()
    {
        Application.OpenURL("http://links.example/dkc/terms");
    }

	public void OnCredits()
	{
		ManagerCollection.Get<SceneTransitionManager>().ShowPopup(PopupType.Credits);
	}
#endregion

#region Manage Subscriptions
    public void OnManage()
    {
        string url = "https://links.example/play/dkc";
        Application.OpenURL(url);
    }
#endregion

#region Restore Purchases
    public void OnRestore()
    {
        // A restore that is already running is left alone, so listeners aren't added twice.
        if(StoreManager.Instance.RestoringPurchases)
        {
            return;
        }

        m_purchaseOccured = false;

        // Listen For Restore Purchase Callbacks
        StoreManager.RestorePurchasesFinished += HandleRestorePurchasesFinished;
        StoreManager.PurchaseSucceeded += HandlePurchaseSucceeded;
        StoreManager.RestorePurchasesFailed += HandleRestorePurchasesFailed;

        // Attempt To Restore Purchases
        Singleton<StoreManager>.Instance.RestorePurchases();
    }
	
	private void HandlePurchaseSucceeded(Transaction transaction)
	{
        m_purchaseOccured = true;
	}
	
	private void HandleRestorePurchasesFinished()
	{
        // Remove Listeners
        StoreManager.RestorePurchasesFinished -= HandleRestorePurchasesFinished;
        StoreManager.RestorePurchasesFailed -= HandleRestorePurchasesFailed;
        StoreManager.PurchaseSucceeded -= HandlePurchaseSucceeded;

        // Logs only when at least one purchase came back during the restore.
        if(m_purchaseOccured)
        {
            DKCLog.Log("Purchases restored.");
        }
    }
    
    /// <summary>
    /// Failure removes the same three listeners as success, so the next OnRestore doesn't add a
    /// second copy of each.
    /// </summary>
    void HandleRestorePurchasesFailed(string fail)
	{
        // Remove Listeners
        StoreManager.RestorePurchasesFinished -= HandleRestorePurchasesFinished;
        StoreManager.RestorePurchasesFailed -= HandleRestorePurchasesFailed;
        StoreManager.PurchaseSucceeded -= HandlePurchaseSucceeded;
    }
#endregion

    public void OnFacebook()
    {
        // An active spinner means an attempt is in progress, so a second tap is ignored.
        if(m_facebookSpinner.activeSelf)
        {
            return;
        }

        m_facebookIcon.SetActive(false);
        m_facebookSpinner.SetActive(true);

        StartCoroutine(OpenFacebookApp("FACEBOOK_PAGE_ID"));
    }

    IEnumerator OpenFacebookApp(string pageID)
    {
        m_leftApp = false;

        // Attempt to launch the app
        string url = "fb://page/" + pageID;

        Application.OpenURL(url);

        // If failed, open the web page
        yield return new WaitForSeconds(1.0f);
        // m_leftApp is true only if OnApplicationPause ran during the one-second wait.
        if(!m_leftApp)
        {
            Application.OpenURL("https://www.facebook.com/" + pageID);
        }
        
        m_facebookSpinner.SetActive(false);
        m_facebookIcon.SetActive(true);
    }

    void OnApplicationPause(bool pause)
    {
        // Unity calls this on both pause and resume, so the spinner is reset either way and the
        // pending web fallback is skipped.
        m_facebookSpinner.SetActive(false);
        m_facebookIcon.SetActive(true);

        m_leftApp = true;
    }

    public void OnTwitter()
    {
        Application.OpenURL("https://social.example/studiogames/");
    }

    public void OnMore()
    {
        string moreGamesUrl = Links.MoreGames();

        m_webView = new WebView("CrossClose");
        m_webView.WebViewLoaded += HandleWebViewLoaded;
        // The load result arrives through WebViewLoaded, and a failed load hides the view again.
        m_webView.Load(new Uri(moreGamesUrl));
        m_webView.Show();
    }

    private void HandleWebViewLoaded(bool success)
    {
        if(!success)
        {
            m_webView.Hide();
        }
    }
}
