/*
 * A serialized per-currency label that formats a double into one or two Text fields according to
 * its SuffixMode. It can also animate between values over LERP_SECONDS, using a coroutine run on a
 * MonoBehaviour the caller supplies. SetCurrency stops any running animation before writing, and
 * LerpCurrencyTo replaces a running one, so at most one coroutine drives the label. m_currentValue
 * holds the last value written and is also where each animation starts.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CurrencyDisplayEntry
{
    public enum SuffixMode
    {
        NONE,
        WithSuffix,
        WithSuffixShort,
        WithSuffixSeparate,
        WithSuffixShortSeparate
    }

    private const string CurrencyFormat = "{0}";
    private const string SoftCurrencyFormat = "<img=soft/> {0}";
    private const string PremiumCurrencyFormat = "<img=premium/> {0}";
    private const string PrestigeCurrencyFormat = "<img=prestige/> {0}";

    [SerializeField]
    private Currency m_currencyType;
    [SerializeField]
    private int m_precision = 2;
    [SerializeField]
    private SuffixMode m_suffixType;
    [SerializeField]
    private Text m_currencyText;
    [SerializeField]
    private Text m_currencySuffixText;

    public const float LERP_SECONDS = 1f;

    /// <summary>
    /// Kept so StopCoroutine stops the coroutine on the same MonoBehaviour that started it.
    /// </summary>
    private MonoBehaviour m_currentCoroutineRunner;
    private Coroutine m_currentCoroutine = null;
    private double m_currentValue;
    /// <summary>
    /// Forces the first write even when the value equals the default 0.
    /// </summary>
    private bool m_initialised = false;

    public Currency CurrencyType { get { return m_currencyType; } }
    public SuffixMode SuffixType { get { return m_suffixType; } }
    public int Precision { get { return m_precision; } }
    public Text CurrencyText { get { return m_currencyText; } }
    public Text CurrencySuffixText { get { return m_currencySuffixText; } }
    public double CurrentValue { get { return m_currentValue; } }

    public void SetCurrency(double newCurrency)
    {
        StopCoroutine();
        SetCurrencyInternal(newCurrency);
    }

    void SetCurrencyInternal(double newCurrency)
    {
        // Skips reformatting when the value has not changed since the last write.
        if (m_currentValue != newCurrency ||
            !m_initialised)
        {        
            NumberComponents numberComponents = null;
            // Only these two modes use the long suffix form. Every other mode, NONE included,
            // passes true and so formats the same way as WithSuffixShort.
            bool appendSuffix = m_suffixType == SuffixMode.WithSuffix ||
                                m_suffixType == SuffixMode.WithSuffixSeparate;
            if (appendSuffix)
            {
                numberComponents = newCurrency.GetNumberComponents(m_precision);
            }
            else
            {
                numberComponents = newCurrency.GetNumberComponents(m_precision, true);
            }

            bool showNumberInCurrencyTextAndSuffixSeparately = m_suffixType == SuffixMode.WithSuffixSeparate ||
                                                        m_suffixType == SuffixMode.WithSuffixShortSeparate;
            // The separate modes write the number and the suffix into two Text fields, so
            // m_currencySuffixText must be assigned for them.
            if (showNumberInCurrencyTextAndSuffixSeparately)
            {
                m_currencyText.SetText(GetCurrencyStringFormat(CurrencyType), numberComponents.Number);
                m_currencySuffixText.SetText(numberComponents.Suffix);
            }
            else
            {
                m_currencyText.SetText(GetCurrencyStringFormat(CurrencyType), numberComponents.Full);
            }

            m_currentValue = newCurrency;
            m_initialised = true;
        }
    }

    public void LerpCurrencyTo(MonoBehaviour coroutineRunner, double newCurrency)
    {
        StopCoroutine();
        m_currentCoroutineRunner = coroutineRunner;
        // The runner must be active for the coroutine to start and keep running.
        m_currentCoroutine = coroutineRunner.StartCoroutine(SetCurrencyCoroutine(newCurrency));
    }

    void StopCoroutine()
    {
        if (m_currentCoroutine != null)
        {
            m_currentCoroutineRunner.StopCoroutine(m_currentCoroutine);
            m_currentCoroutine = null;
        }
    }

    IEnumerator SetCurrencyCoroutine(double newCurrency)
    {
        // Starts from whatever was last written, which includes a value partway through an
        // interrupted animation.
        double initialValue = m_currentValue;
        double targetValue = newCurrency;

        double elapsedSeconds = 0;

        while (elapsedSeconds < LERP_SECONDS)
        {
            elapsedSeconds += Time.deltaTime;

            double progress = elapsedSeconds / LERP_SECONDS;
            double progressValue = initialValue + (progress * (targetValue - initialValue));

            // Flooring means fractional amounts show as whole numbers while the animation runs;
            // the exact value is written only at the end.
            SetCurrencyInternal(Math.Floor(progressValue));

            // Waits one frame between steps.
            yield return 0;
        }

        SetCurrencyInternal(newCurrency);
        // Cleared so a later SetCurrency does not try to stop a coroutine that has already
        // finished.
        m_currentCoroutine = null;
    }

    static string GetCurrencyStringFormat(Currency currencyType)
    {
        // Every case, and the default, returns the same plain format.
        switch (currencyType)
        {
            case Currency.SoftCurrency:     return CurrencyFormat;
            case Currency.PremiumCurrency:  return CurrencyFormat;
            case Currency.PrestigeCurrency: return CurrencyFormat;
            case Currency.RaidKeyCurrency:  return CurrencyFormat;
        }

        return CurrencyFormat;
    }
}
