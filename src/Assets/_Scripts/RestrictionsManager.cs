/*
 * Loads the restrictions database and selects its "default" definition. It reselects that
 * definition whenever the store updates or LoadData receives a new loader. Each selection also
 * asks an Android Java helper whether Google Play services exist, and
 * IsGooglePlayGamesServicesAvailable requires both that answer and the definition's flag.
 * Initialise must run before Restrictions is read, Shutdown removes the store subscription, and
 * the profile methods are empty.
 */
using System;

using UnityEngine;

using MelriLor.Core;
using MelriLor.Store;

public class RestrictionsManager : MonoBehaviour, IInitialised, IDataLoadable, IProfileDelegate
{
    private const string DEFAULT_CONFIG_NAME = "default";
    private const string CHINA_CONFIG_NAME = "china";
    private const string MYGAMEZ_CONFIG_NAME = "mygamez";

    private RestrictionsDatabase m_database;
    private RestrictionsDefinition m_restrictions;
    private bool m_isGooglePlayGameServicesAvailable;
    private bool m_hasChineseToggled;
    private bool m_forceGemsForIVI;

    public RestrictionsDefinition Restrictions { get { return m_restrictions; } }

    public bool IsGooglePlayGamesServicesAvailable
    {
        get { return m_isGooglePlayGameServicesAvailable && m_restrictions.EnableGooglePlayGames; }
    }

    public void Initialise()
    {
        // LoadLocalData selects the definition before the store subscription exists, so
        // Restrictions is set even if the store never updates.
        LoadProfile();
        LoadLocalData();

        StoreManager.StoreUpdated += SetRestrictions;
    }

    public void Shutdown()
    {
        StoreManager.StoreUpdated -= SetRestrictions;
    }

    public void SetRestrictions()
    {
        m_restrictions = m_database.GetDefinitionByStringId(DEFAULT_CONFIG_NAME, false);

        CheckForGooglePlayGamesServices();
    }

    /// <summary>
    /// True if any one signal holds: system language Simplified Chinese, locale CN or HK in any
    /// letter case, a CNY price on the catalogue's first product, or m_hasChineseToggled.
    /// </summary>
    private bool IsChinese()
    {
        string language = Parameters.Language;
        string locale = Parameters.Locale;

        var isSystemLanguageChinese = Application.systemLanguage == SystemLanguage.ChineseSimplified;

        var isChineseLocale = locale.Equals("CN", StringComparison.OrdinalIgnoreCase)
                              || locale.Equals("HK", StringComparison.OrdinalIgnoreCase);

        bool isChineseCurrency = false;

        // Without a store, products or pricing the currency stays NZD, so the currency signal is
        // false.
        string defaultCurrency = "NZD";
        if (Singleton<StoreManager>.Exists && Singleton<StoreManager>.Instance.Catalogue != null)
        {
            ProductCatalogue catalogue = Singleton<StoreManager>.Instance.Catalogue;
            if (catalogue.Products.Count > 0)
            {
                StoreProduct product = catalogue.Products[0];
                Purchasing purchaseInfo = product.DefaultPurchaseInformation;
                if (purchaseInfo != null && purchaseInfo.Pricing != null)
                {
                    defaultCurrency = product.DefaultPurchaseInformation.Pricing.GetCurrencyCode();
                }
            }
        }

        isChineseCurrency = (defaultCurrency.ToUpperInvariant() == "CNY");

        DKCLog.Log(
            string.Format(
                "RestrictionsManager::IsChinese | Language: {0}, SystemLanguage {3}, Locale: {1}, Currency: {4}, " +
                "Region is China: {2}",
                language,
                locale,
                isChineseLocale, Application.systemLanguage, defaultCurrency));

        bool returnValue = isSystemLanguageChinese || isChineseLocale || isChineseCurrency || m_hasChineseToggled;

        return returnValue;
    }

    private void CheckForGooglePlayGamesServices()
    {
        // The definition's flag is passed to the Java method, and the using block disposes the
        // Java class handle afterwards.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.melrilor.notifications.Utilities"))
        {
            bool restrictionEnabled = m_restrictions.EnableGooglePlayGames;
            m_isGooglePlayGameServicesAvailable = jc.CallStatic<bool>("DoesGooglePlayServicesExist", restrictionEnabled);
        }

        DKCLog.Log("m_isGooglePlayGameServicesAvailable: {0}", m_isGooglePlayGameServicesAvailable);
    }

    private void LoadLocalData()
    {
        var loader = new ResourceDataLoader();
        loader.Load(RestrictionsDatabase.ResourcesDataFile, ref m_database);
        SetRestrictions();
    }

    public void LoadData(IDataLoader loader)
    {
        loader.Load(RestrictionsDatabase.ResourcesDataFile, ref m_database);
        SetRestrictions();
    }

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
    }

    public void LoadProfile()
    {
    }

    public void PostLoadProfile()
    {
    }
}
