using System;
using MelriLor.Core.Storage;

/// <summary>
/// Stars (PvP raid score) collected towards the star chest. A collection period starts with the first star after
/// the last one ended and lasts a day; the chest unlocks at its end, and the next star starts a new count.
/// </summary>
public class StarWallet
{
    private static readonly TimeSpan k_periodLength = TimeSpan.FromDays(1);

    private IProfileDelegate m_owner;
    private string m_key;
    private double m_value = 0.0;
    private DateTime m_unlockDate = DateTime.MinValue;

    /// <summary>A wallet saved by its owner (a profile delegate) under the key.</summary>
    public StarWallet(IProfileDelegate owner, string key)
    {
        m_owner = owner;
        m_key = key;
    }

    public double Value { get { return m_value; } }

    /// <summary>When the current collection period ends and its star chest unlocks.</summary>
    public DateTime UnlockDate { get { return m_unlockDate; } }

    public void Add(double stars, EconomyTracking.Context context, string lteID = null)
    {
        if (stars <= 0.0)
        {
            return;
        }

        DateTime now = DKCTime.UtcNow;
        if (now >= m_unlockDate)
        {
            m_value = 0.0;
            m_unlockDate = now + k_periodLength;
        }

        m_value += stars;
        // The stars of an attack or a defence are its keys: they reach the raid key wallet that the top bar shows and key chests cost
        SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency).Add(stars, context, lteID);
        DKCLog.Log(string.Format("StarWallet {0}: +{1} stars ({2}, {3}), now {4}", m_key, stars, context, lteID, m_value));
        SingletonInstance<Profile>.Instance.QueueSave(m_owner);
    }

    public void SaveProfile()
    {
        DictionaryValue data = KeyValueStorage.GrabDictionary(m_key);
        data.BulkClear();
        data.BulkSet("value", m_value);
        data.BulkSet("unlock", m_unlockDate);
        data.FinishBulk();
    }

    public void LoadProfile()
    {
        DictionaryValue data;
        KeyValueStorage.TryGetKeyValue(m_key, out data);
        m_value = data.SafeGet("value", 0.0);
        m_unlockDate = data.SafeGet("unlock", DateTime.MinValue);
    }
}
