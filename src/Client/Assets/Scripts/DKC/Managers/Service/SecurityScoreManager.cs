/*
 * Keeps a bitmask of suspicious-client flags, merges it into Parameters.SecurityScore, saves it in
 * key-value storage and reports the player's state to the server when a flag first trips. Wallet
 * additions and clock changes passed to OnTimeTravel are the checks that can set a flag. Each goes
 * through UpdateSuspiciousUser, which ORs the bit in and calls UploadUser. Initialise reads the
 * score from Parameters, and LoadProfile ORs the saved score back in, so bits from either source
 * are kept.
 */
using System;
using UnityEngine;
using Clicker.Core;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.PCubed.Services;
using MelriLor.PCubed;

public class SecurityScoreManager : MonoBehaviour, IInitialised, IProfileDelegate
{
    /// <summary>
    /// Each value is a distinct bit, so several can be combined in one int; setting the same flag
    /// twice leaves the score unchanged.
    /// </summary>
    [Flags]
    public enum CheaterFlag
    {
        BashInstalled = (1 << 0),
        CanCreateProcess = (1 << 1),
        RunningRoot = (1 << 2),
        CydiaInstalled = (1 << 3),
        CopiedProfile = (1 << 4),
        DebuggerAttached = (1 << 10),
        IapVerificationFailed = (1 << 11),
        StatManipulation = (1 << 12),
        SuspiciousPremiumCurrency = (1 << 13),
        SuspiciousSoftCurrency = (1 << 14),
        ShippedDataTamperedWith = (1 << 15),
        PayloadDataTamperedWith = (1 << 16),
    }

    public int SecurityScore { get { return m_securityScore; } }

    private int m_securityScore = 0;

    /// <summary>
    /// In seconds; a backward clock jump must exceed this to set a flag, though every backward jump
    /// is still added to lifetime stats.
    /// </summary>
    [SerializeField] private double m_timeBackwardThreshold = 1.0;
    [SerializeField] private double m_premiumCurrencyThreshold = 0;
    [SerializeField] private double m_prestigeCurrencyThreshold = 0;

    Wallet m_prestigeWallet = null;
    Wallet m_premiumWallet = null;

    /// <summary>
    /// True once any upload has started this session; later non-forced calls to UploadUser then do
    /// nothing.
    /// </summary>
    bool m_sentPublicUserState = false;

    /// <summary>
    /// Ensures that only the first flag trip in a session forces an upload.
    /// </summary>
    bool m_hasSentForSuspiciousUser = false;

    public void Initialise()
    {
        m_securityScore = Parameters.SecurityScore;

        m_premiumWallet = Profile.Instance.GetWallet(Currency.PremiumCurrency);
        m_premiumWallet.OnCurrencyAdded += OnPremiumChanged;

        m_prestigeWallet = Profile.Instance.GetWallet(Currency.PrestigeCurrency);
        m_prestigeWallet.OnCurrencyAdded += OnPrestigeChanged;
    }

    public void Shutdown()
    {
        m_premiumWallet.OnCurrencyAdded -= OnPremiumChanged;
        m_prestigeWallet.OnCurrencyAdded -= OnPrestigeChanged;
    }

    void OnPremiumChanged(double delta)
    {
        // The delta is ignored; the check uses the wallet's whole balance after the addition.
        CheckCurrency(Currency.PremiumCurrency, m_premiumWallet.Value);
    }

    void OnPrestigeChanged(double delta)
    {
        CheckCurrency(Currency.PrestigeCurrency, m_prestigeWallet.Value);
    }

    public void OnTimeTravel(DateTime previousTime, DateTime now)
    {
        // Forward jumps and unchanged times are ignored. Example: going from 12:00:10 back to
        // 12:00:05 adds 5 seconds, which passes the default 1-second threshold.
        if (previousTime > now)
        {
            TimeSpan ts = (previousTime - now);
            double totalSeconds = ts.TotalSeconds;

            SingletonInstance<LifetimeStats>.Instance.AddSecondsTravelledBackwards(totalSeconds);

            if (totalSeconds > m_timeBackwardThreshold)
            {
                UpdateSuspiciousUser(CheaterFlag.SuspiciousSoftCurrency);
            }
        }
    }

    private void CheckCurrency(Currency type, double amount)
    {
        if (HasTooMuchCurrency(type, amount) || HasSpentMoreCurrencyThanEarned(type))
        {
            UpdateSuspiciousUser(CheaterFlag.SuspiciousPremiumCurrency);
        }
    }   

    private bool HasTooMuchCurrency(Currency type, double amount)
    {
        double thresholdAmount = 0;
        if (type == Currency.PremiumCurrency)
        {
            thresholdAmount = m_premiumCurrencyThreshold;
        }
        else if (type == Currency.PrestigeCurrency)
        {
            thresholdAmount = m_prestigeCurrencyThreshold;
            return false;
        }
        else
        {
            return false;
        }

        // With the default threshold of 0, any positive premium balance counts, so the inspector
        // value decides how strict this is.
        return amount > thresholdAmount;
    }

    private bool HasSpentMoreCurrencyThanEarned(Currency type)
    {
        return false;
    }   

    private void UpdateSuspiciousUser(CheaterFlag flag)
    {
        DKCLog.Log("SecurityScore | Security score flag tripped: " + flag);
        // OR keeps earlier bits; Parameters receives the union of its own value and this one.
        m_securityScore = m_securityScore | (int)flag;
        Parameters.SecurityScore = Parameters.SecurityScore | m_securityScore;
        DKCLog.Log("SecurityScore | Security score updated: " + m_securityScore);

        // After the first trip both flags are true, so later trips send nothing more.
        bool forceSend = !m_hasSentForSuspiciousUser;
        UploadUser(forceSend);
        m_hasSentForSuspiciousUser = true;
    }

    public void UploadUser(bool forceSend = false)
    {
        if (!m_sentPublicUserState || forceSend)
        {
            // Set before the request, so a send that fails or lacks services still counts as sent.
            m_sentPublicUserState = true;

            DeviceService dService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<DeviceService>();
            if (dService != null)
            {
                dService.RegisterDeviceInformation();
            }

            DKCLog.Log("SecurityScore | Send public user state");
            string text = DKCUserStateHelper.CreateCSV();

            PublicUserStateService pusService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<PublicUserStateService>();
            User user = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<UserService>().CurrentUser;

            // Device info is registered and the CSV is built even when this check skips the send.
            if (pusService != null && user != null)
            {
                DKCLog.Log("SecurityScore | Sending public user state: {0}", text);
                pusService.SetCurrentUserState(text, (bool x) =>
                {
                    DKCLog.Log("SecurityScore | Sent public user state: {0}", x);
                });
            }
        }
    }

    public void SaveProfile()
    {
        KeyValueStorage.SetValue("dkc:ssm", m_securityScore);
        DKCLog.Log("SecurityScore | Security score saved: " + m_securityScore);
    }

    public void LoadProfile()
    {
        // Stored as an int under the same key SaveProfile writes; a missing value reads as 0 and
        // adds no bits.
        m_securityScore = (int)KeyValueStorage.GetValue("dkc:ssm", 0);
        Parameters.SecurityScore = Parameters.SecurityScore | m_securityScore;
        DKCLog.Log("SecurityScore | Security score loaded: " + m_securityScore);
    }

    public void PostLoadProfile()
    {

    }

    public String Id { get { return GetType().Name; } }
}
