/*
 * Pushes currency values into a serialized list of per-currency entries, either directly or
 * animated from the wallet's last viewed value up to its real value. Awake and OnEnable both call
 * Refresh, which with auto-populate on reads every entry's wallet from the profile. Callers push
 * values through SetCurrency, LerpCurrencyTo or Populate. The lerping path takes its target from
 * the wallet rather than from the passed value. It then records that target as viewed, so the next
 * animation starts from what was last shown.
 */
using MelriLor;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyDisplay : MonoBehaviour
{
    [SerializeField]
    private bool m_autoPopulate = false;
    [SerializeField]
    private bool m_lerp = false;
    [SerializeField]
    private List<CurrencyDisplayEntry> m_currencyDisplays = new List<CurrencyDisplayEntry>();

    /// <summary>
    /// Together with OnEnable this refreshes both on creation and on every re-enable.
    /// </summary>
    private void Awake()
    {
        Refresh();
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (m_autoPopulate)
        {
            for (int i = 0; i < m_currencyDisplays.Count; ++i)
            {
                if (m_lerp)
                {
                    // Starts the label at the value last shown to the player, then animates it to
                    // the wallet's current value.
                    Wallet wallet = SingletonInstance<Profile>.Instance.GetWallet(m_currencyDisplays[i].CurrencyType);
                    m_currencyDisplays[i].SetCurrency(wallet.ViewedValue);
                    m_currencyDisplays[i].LerpCurrencyTo(this, wallet.Value);
                    // Marks the current value as seen, so the same change is not animated again on
                    // the next enable.
                    wallet.ViewedValue = wallet.Value;
                }
                else
                {
                    m_currencyDisplays[i].SetCurrency(SingletonInstance<Profile>.Instance.GetWallet(m_currencyDisplays[i].CurrencyType).Value);
                }
            }
        }
    }

    public void SetCurrency(Currency currencyType, double newCurrency)
    {
        // Uses the inspector's lerp setting to choose between animating and setting directly.
        SetCurrency(m_lerp, currencyType, newCurrency);
    }

    public void LerpCurrencyTo(Currency currencyType, double newCurrency)
    {
        // Forces the animated path, which reads its target from the wallet; newCurrency only
        // matters on the direct path.
        SetCurrency(true, currencyType, newCurrency);
    }

    void SetCurrency(bool lerp, Currency currencyType, double newCurrency)
    {
        CurrencyDisplayEntry displayEntry = GetDisplayEntry(currencyType);

        // A currency with no matching entry in the list is ignored without any message.
        if (displayEntry != null)
        {
            if (lerp)
            {
                Wallet wallet = SingletonInstance<Profile>.Instance.GetWallet(currencyType);
                displayEntry.SetCurrency(wallet.ViewedValue);
                displayEntry.LerpCurrencyTo(this, wallet.Value);
                wallet.ViewedValue = wallet.Value;
            }
            else
            {
                displayEntry.SetCurrency(newCurrency);
            }
        }
    }

    /// <summary>
    /// Linear search that returns the first entry with a matching currency, so a duplicate entry
    /// never receives values; returns null when there is no match.
    /// </summary>
    CurrencyDisplayEntry GetDisplayEntry(Currency currencyType)
    {
        for (int i = 0; i < m_currencyDisplays.Count; ++i)
        {
            if (m_currencyDisplays[i].CurrencyType == currencyType)
            {
                return m_currencyDisplays[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Currencies that have no entry in m_currencyDisplays are skipped by SetCurrency.
    /// </summary>
    public void Populate(double soft, double premium, double prestige, double keys)
    {
        SetCurrency(Currency.SoftCurrency, soft);
        SetCurrency(Currency.PremiumCurrency, premium);
        SetCurrency(Currency.PrestigeCurrency, prestige);
        SetCurrency(Currency.RaidKeyCurrency, keys);
    }

    /// <summary>
    /// Same as the four-value overload, plus poison currency.
    /// </summary>
    public void Populate(double soft, double premium, double prestige, double keys, double poison)
    {
        SetCurrency(Currency.SoftCurrency, soft);
        SetCurrency(Currency.PremiumCurrency, premium);
        SetCurrency(Currency.PrestigeCurrency, prestige);
        SetCurrency(Currency.RaidKeyCurrency, keys);
        SetCurrency(Currency.PoisonCurrency, poison);


    }
}
