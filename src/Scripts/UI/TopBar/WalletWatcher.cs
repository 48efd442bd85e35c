/*
 * Keeps the top-bar currency display in step with the profile's five wallets and, when one is
 * assigned, a gold-per-second display. Soft currency and its rate are polled every frame and
 * pushed only when the value changes. Premium, prestige, raid key and poison currency update
 * through each wallet's change event. Enabling repopulates all five values at once, which covers
 * changes made while the handlers were unsubscribed.
 */
using Clicker.Core;
using UnityEngine;

public class WalletWatcher : MonoBehaviour
{
    [SerializeField]
    private CurrencyDisplay m_currentDisplay;

    [SerializeField]
    private CurrencyDisplay m_goldPerSecondDisplay;

    /// <summary>
    /// The soft wallet is fetched once and reused; the other wallets are looked up from the profile
    /// on every use.
    /// </summary>
    private Wallet m_softWallet;
    /// <summary>
    /// Last soft value pushed to m_currentDisplay. It is seeded in Awake, so Update sends nothing
    /// until the wallet changes after that, and the first display comes from Refresh.
    /// </summary>
    private double m_softCurrency;
    /// <summary>
    /// Last rate pushed. It starts at 0, so Update never sends a rate of exactly 0.
    /// </summary>
    private double m_softPerSecond;

    private void Awake()
    {
        m_softWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency);
        m_softCurrency = m_softWallet.Value;
    }

    private void OnEnable()
    {
        // OnDisable removes these handlers through the same wallet lookups, so each enable adds
        // one handler per currency.
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency).OnCurrencyChanged +=
            PremiumCurrencyChanged;
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).OnCurrencyChanged +=
            PrestigeCurrencyChanged;
        SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency).OnCurrencyChanged +=
            RaidKeyCurrencyChanged;
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PoisonCurrency).OnCurrencyChanged +=
            PoisonCurrencyChanged;
        Refresh();
    }

    private void OnDisable()
    {
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency).OnCurrencyChanged -=
            PremiumCurrencyChanged;
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).OnCurrencyChanged -=
            PrestigeCurrencyChanged;
        SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency).OnCurrencyChanged -=
            RaidKeyCurrencyChanged;
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PoisonCurrency).OnCurrencyChanged -=
            PoisonCurrencyChanged;
    }

    private void Refresh()
    {
        Wallet hardWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);
        Wallet prestigeWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency);
        Wallet raidKeyWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency);
        Wallet poisonWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PoisonCurrency);

        m_currentDisplay.Populate(m_softWallet.Value,
            hardWallet.Value,
            prestigeWallet.Value,
            raidKeyWallet.Value,
            poisonWallet.Value);
    }

    private void Update()
    {
        // The rate display is optional and skipped when it is not assigned.
        if (m_goldPerSecondDisplay != null)
        {
            double goldPerSecond = SingletonInstance<CurrencyGeneratorManager>.Instance.TotalUnmultipliedOutputPerSecond();
            if (m_softPerSecond != goldPerSecond)
            {
                m_goldPerSecondDisplay.SetCurrency(Currency.SoftCurrency, goldPerSecond);
                m_softPerSecond = goldPerSecond;
            }
        }

        // Exact comparison, so any change in the double, however small, triggers one SetCurrency
        // call.
        if (m_softCurrency != m_softWallet.Value)
        {
            m_currentDisplay.SetCurrency(Currency.SoftCurrency, m_softWallet.Value);
            m_softCurrency = m_softWallet.Value;
        }
    }

    private void PrestigeCurrencyChanged()
    {
        // Each handler reads its wallet again from the profile and sends only that currency's
        // current value.
        Wallet wallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency);
        m_currentDisplay.SetCurrency(Currency.PrestigeCurrency, wallet.Value);
    }

    private void PremiumCurrencyChanged()
    {
        Wallet wallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);
        m_currentDisplay.SetCurrency(Currency.PremiumCurrency, wallet.Value);
    }

    private void RaidKeyCurrencyChanged()
    {
        Wallet wallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency);
        m_currentDisplay.SetCurrency(Currency.RaidKeyCurrency, wallet.Value);
    }

    private void PoisonCurrencyChanged()
    {
        Wallet wallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PoisonCurrency);
        m_currentDisplay.SetCurrency(Currency.PoisonCurrency, wallet.Value);
    }
}
