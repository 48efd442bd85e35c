using AppServer;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// The player's PvP raid energy: the keys won by raiding, up to a limit until the energy is refilled.
/// The app server owns the refill time; its replies carry energy{ts, r}: when the energy next refills
/// (unix seconds) and whether it has just been refilled.
/// </summary>
public class EnergyManager : MonoBehaviour, IProfileDelegate
{
    private const string PROFILE_KEYS = "EnergyManager_KeysEarned";
    private const string PROFILE_BONUS = "EnergyManager_HasCollectedBonus";
    private const string PROFILE_RESET = "EnergyManager_ResetTimeStamp";

    // Keys that can be earned between two refills
    [SerializeField]
    private int m_maxKeys = 10;

    // Time between refills, sent to the server when raiding starts the energy's cooldown
    [SerializeField]
    private int m_cooldownSeconds = 24 * 60 * 60;

    // Gems to refill the energy before its time (EnergyPurchasePopup)
    [SerializeField]
    private int m_refillGemCost = 50;

    // The chest given once every key since the last refill has been earned (EnergyBonusPopup)
    [SerializeField]
    private string m_bonusChestId = "KeyChest1";

    private int m_keysEarned = 0;
    private bool m_hasCollectedBonus = false;
    private double m_resetTimeStamp = 0.0;

    public int CooldownSeconds
    {
        get { return m_cooldownSeconds; }
    }

    // When the energy next refills (server time, unix seconds)
    public double ResetTimeStamp
    {
        get { return m_resetTimeStamp; }
    }

    public bool HasEarnedMaxKeys
    {
        get { return m_keysEarned >= m_maxKeys; }
    }

    // The bonus for earning every key since the last refill has been given
    public bool HasCollectedBonus
    {
        get { return m_hasCollectedBonus; }
    }

    public int RefillGemCost
    {
        get { return m_refillGemCost; }
    }

    public string BonusChestId
    {
        get { return m_bonusChestId; }
    }

    public void MarkBonusCollected()
    {
        m_hasCollectedBonus = true;
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    public bool CanEarnMoreKeys()
    {
        // Once the refill time has passed, the next raid refills the energy
        return !HasEarnedMaxKeys || DKCTime.UtcNowTimestamp >= m_resetTimeStamp;
    }

    public void AddKeys(int keys)
    {
        if (DKCTime.UtcNowTimestamp >= m_resetTimeStamp && HasEarnedMaxKeys)
        {
            Refill();
        }

        // Counts the keys towards the limit; the attack's stars (StarWallet) bring them to the raid key wallet
        m_keysEarned = Mathf.Clamp(m_keysEarned + keys, 0, m_maxKeys);
    }

    public void ParseEnergyRequest(Request request)
    {
        if (request == null || !request.IsSuccessful || !request.ResponseData.ContainsKey("energy"))
        {
            return;
        }

        EventService.ResetEnergyResult result = EventService.ParseEnergyResetResult(request);
        if (result.Reset)
        {
            Refill();
        }
        m_resetTimeStamp = result.Timestamp;

        DKCLog.Log("Energy: refills at {0}, refilled now: {1}, keys earned: {2}", m_resetTimeStamp, result.Reset, m_keysEarned);
    }

    private void Refill()
    {
        m_keysEarned = 0;
        m_hasCollectedBonus = false;
    }

    #region IProfileDelegate

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        KeyValueStorage.SetValue(PROFILE_KEYS, m_keysEarned);
        KeyValueStorage.SetValue(PROFILE_BONUS, m_hasCollectedBonus);
        KeyValueStorage.SetValue(PROFILE_RESET, m_resetTimeStamp);
    }

    public void LoadProfile()
    {
        m_keysEarned = KeyValueStorage.GetValue(PROFILE_KEYS, 0);
        m_hasCollectedBonus = KeyValueStorage.GetValue(PROFILE_BONUS, false);
        m_resetTimeStamp = KeyValueStorage.GetValue(PROFILE_RESET, 0.0);
    }

    public void PostLoadProfile()
    {
    }

    #endregion
}
