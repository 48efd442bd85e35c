using System;
using System.Collections.Generic;
using AppServer;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// The PvP hub's limited offers (FOMO store): the app server picks them by a seed that it renews at a given time.
/// Offers from a seed the player hasn't seen yet are new (badged) until marked as seen.
/// </summary>
public class FomoStoreManager : MonoBehaviour, IProfileDelegate
{
    private const string c_seenSeedKey = "fomo.seenSeed";

    private long m_seed = 0;
    private long m_renewTimestamp = 0;
    private long m_seenSeed = 0;

    public event Action NewBadgeCleared;

    public bool HasSeenNewOffers
    {
        get { return m_seed == 0 || m_seed == m_seenSeed; }
    }

    /// <summary>Reads the offers (store{offers{ts, seed}}) from an app server reply that has them.</summary>
    public void ProcessStoreResponse(Request request)
    {
        if (request == null || !request.IsSuccessful || request.ResponseData == null)
        {
            return;
        }

        object value;
        if (!request.ResponseData.TryGetValue("store", out value))
        {
            return;
        }

        IDictionary<string, object> store = value as IDictionary<string, object>;
        if (store == null || !store.TryGetValue("offers", out value))
        {
            return;
        }

        IDictionary<string, object> offers = value as IDictionary<string, object>;
        if (offers == null)
        {
            return;
        }

        if (offers.TryGetValue("ts", out value) && value != null)
        {
            m_renewTimestamp = Convert.ToInt64(value);
        }

        if (offers.TryGetValue("seed", out value) && value != null)
        {
            long seed = Convert.ToInt64(value);
            if (seed != m_seed)
            {
                m_seed = seed;
                DKCLog.Debug("FomoStoreManager | Offers seed {0}, renewed at {1}", m_seed, m_renewTimestamp);
            }
        }
    }

    public void MarkNewOffersAsSeen()
    {
        if (HasSeenNewOffers)
        {
            return;
        }

        m_seenSeed = m_seed;

        Profile profile = SingletonInstance<Profile>.Instance;
        if (profile != null)
        {
            profile.QueueSave(this);
        }

        if (NewBadgeCleared != null)
        {
            NewBadgeCleared();
        }
    }

    #region IProfileDelegate

    public string Id
    {
        get { return GetType().Name; }
    }

    public void SaveProfile()
    {
        KeyValueStorage.SetValue(c_seenSeedKey, m_seenSeed);
    }

    public void LoadProfile()
    {
        m_seenSeed = KeyValueStorage.GetValue(c_seenSeedKey, 0L);
    }

    public void PostLoadProfile()
    {
    }

    #endregion
}
