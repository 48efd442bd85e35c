/*
 * Represents one purchased subscription: its validity window, its store receipt and the three
 * spells it casts while active. Timestamps are kept as float seconds from Helpers.EpochTimeStamp
 * and turned into UTC DateTime values on read. Instances come from three factories: server data,
 * the stored profile, or generated test data. Cast resolves the product's sub_id through the
 * purchase catalogue to a SubscriptionDefinition and builds the spells; UpdateTime and AddTime
 * advance them, and Stop ends their effects. SaveProfile and TryLoadProfile persist four fields
 * under a key built from the product ID.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using MelriLor.Core.Storage;
using UnityEngine;
using Clicker.Core;


using UnityEngine.Profiling;
using MelriLor.Core;
using MelriLor.PCubed;


using MelriLor.Store;
using MelriLor.ExistingGame;

public class Subscription
{
    private float m_startTimeStamp;
    private float m_expiryTimeStamp;
    /// <summary>
    /// Starts equal to the start time, and is carried over from the previous instance when a
    /// subscription with the same start time is added again.
    /// </summary>
    private float m_processedTimeStamp;
    public string ProductID { get; private set; }
    private SubscriptionDefinition m_definition;
    private string m_receipt = string.Empty;
    public string Receipt { get { return m_receipt; } }
    /// <summary>
    /// A subscription with an empty receipt is never reverified and is skipped by
    /// SubscriptionManager's expiry checks.
    /// </summary>
    public bool IsTestData { get { return String.IsNullOrEmpty(m_receipt); } }
    public float ProcessedTimeStamp
    {
        get { return m_processedTimeStamp; }
        set { m_processedTimeStamp = value; }
    }
    public float StartTimeStamp { get { return m_startTimeStamp; } }
    public DateTime StartTime { get { return ConvertTimeStampToDateTime(m_startTimeStamp); } }
    public DateTime ExpiryTime { get { return ConvertTimeStampToDateTime(m_expiryTimeStamp); } }
    public DateTime ProcessedTime
    {
        get { return ConvertTimeStampToDateTime(m_processedTimeStamp); }
        set { m_processedTimeStamp = ConvertDateToTime(value); }
    }
    /// <summary>
    /// When set, IsActive() reports true whatever the clock says. It is set after a failed
    /// renew-only reverify and cleared by SubscriptionManager.AddTime.
    /// </summary>
    private bool lastForSession;
    public bool LastForSession
    {
        get { return lastForSession; }
        set { lastForSession = value; }
    }

    /// <summary>
    /// There are always three spell slots, filled by the constructor and again by Cast.
    /// </summary>
    private ISpell[] m_spell = new ISpell[3];

    private static DateTime ConvertTimeStampToDateTime(float timeStamp)
    {
        return Helpers.EpochTimeToUTCTime((long)timeStamp);
    }

    private static float ConvertDateToTime(DateTime date)
    {
        return (float)(date - Helpers.EpochTimeStamp).TotalSeconds;
    }

    public static Subscription ConstructFromDataTree(string productId, string receipt, IDictionary<string, object> dataTree)
    {
        if (dataTree == null)
        {
            return null;
        }

        float startTime = 0;
        float expiryTime = 0;

        // A missing key leaves its value at 0, which is the epoch itself.
        Helpers.TryGetTypedValue(dataTree, "start_timestamp", out startTime);
        Helpers.TryGetTypedValue(dataTree, "expiry_timestamp", out expiryTime);

        // The processed timestamp starts at the start time.
        Subscription sub = new Subscription()
        {
            ProductID = productId,
            m_startTimeStamp = startTime,
            m_expiryTimeStamp = expiryTime,
            m_receipt = receipt,
            m_processedTimeStamp = startTime,
        };

        return sub;
    }

    public static Subscription ConstructFromProfile(string subscriptionID)
    {

        Subscription sub = new Subscription()
        {
            ProductID = subscriptionID,
        };

        if (sub.TryLoadProfile())
        {
            return sub;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The window began two days ago and ends in five, so IsActive is true at once. No receipt is
    /// set, so the result counts as test data.
    /// </summary>
    public static Subscription ConstructTestData(string subscriptionID)
    {
        Subscription sub = new Subscription()
        {
            ProductID = subscriptionID,
            m_startTimeStamp = ConvertDateToTime(DKCTime.UtcNow.AddDays(-2)),
            m_expiryTimeStamp = ConvertDateToTime(DKCTime.UtcNow.AddDays(5)),
            m_processedTimeStamp = ConvertDateToTime(DKCTime.UtcNow.AddDays(-1).AddMinutes(5)),
        };

        return sub;
    }

    private Subscription()
    {
        // Spells with no caster and an empty definition ID fill the slots until Cast replaces
        // them.
        m_spell[0] = SpellFactory.CreateFromDefinitionID(null, string.Empty);
        m_spell[1] = SpellFactory.CreateFromDefinitionID(null, string.Empty);
        m_spell[2] = SpellFactory.CreateFromDefinitionID(null, string.Empty);
    }

    public bool IsActive()
    {
        if (lastForSession)
            return true;

        return IsActive(DKCTime.GetCurrentServerTime());
    }

    public bool IsActive(DateTime now)
    {
        // There is one minute of grace at each end: with an expiry at 12:00, the subscription is
        // still active at 12:00:59 and inactive from 12:01:00, since the end is exclusive.
        DateTime startTime = StartTime.AddMinutes(-1);
        DateTime expiryTime = ExpiryTime.AddMinutes(1);

        bool active = (now >= startTime) && (now < expiryTime);
        return active;
    }

    public void Cast(SubscriptionDatabase database, ISpellCaster caster)
    {
        // Stops the spells left by the constructor or an earlier Cast before they are replaced.
        if (m_spell[0] != null)
        {
            Stop();
        }

        StoreProduct product;
        ManagerCollection.Get<PurchaseManager>().Catalogue.TryGetProduct(ProductID, out product);
        
        string subID = null;
        if (product != null)
        {
            product.Properties.TryGetValue("sub_id", out subID);
        }

        // A product missing from the catalogue, or one without a sub_id property, falls back to
        // the literal ID UNDEFINED for the database lookup.
        if (subID == null)
            subID = "UNDEFINED";

        m_definition = database.GetDefinitionByStringId(subID);

        if (m_definition != null)
        {
            m_spell[0] = SpellFactory.CreateFromDefinitionID(caster, m_definition.SpellId1);
            m_spell[1] = SpellFactory.CreateFromDefinitionID(caster, m_definition.SpellId2);
            m_spell[2] = SpellFactory.CreateFromDefinitionID(caster, m_definition.SpellId3);
        }
        else
        {
            // Without a definition the subscription still gets three empty-ID spells, so the loops
            // here and in Stop, UpdateTime and AddTime have entries to call.
            m_spell[0] = SpellFactory.CreateFromDefinitionID(caster, string.Empty);
            m_spell[1] = SpellFactory.CreateFromDefinitionID(caster, string.Empty);
            m_spell[2] = SpellFactory.CreateFromDefinitionID(caster, string.Empty);
            DKCLog.Error(string.Format("Subscription: No spell definition found for product '{0}', sub_id '{1}'", ProductID, subID));
        }


        DKCLog.Debug(string.Format("Subscription: Casting {0}", ProductID));
        for (int index = 0; index < m_spell.Length; ++index)
        {
            m_spell[index].OnTimer();
        }
    }

    public void Stop()
    {
        DKCLog.Debug(string.Format("Subscription: Stopping {0}", ProductID));
        for (int index = 0; index < m_spell.Length; ++index)
        {
            m_spell[index].StopAllEffects();
        }
    }

    // Add from update and don't tick
    public void UpdateTime(double deltaTime)
    {
        // The same two-pass order is used in AddTime; the only difference is that spells receive
        // UpdateTime instead of AddTime before their OnTimer pass.
        for (int index = 0; index < m_spell.Length; ++index)
        {
            m_spell[index].UpdateTime(deltaTime);
        }

        for (int index = 0; index < m_spell.Length; ++index)
        {
            m_spell[index].OnTimer();
        }
    }

    // Add from internet (all new stuff)
    public void AddTime(double deltaTime)
    {
        for (var index = 0; index < m_spell.Length; ++index)
        {
            m_spell[index].AddTime(deltaTime);
        }

        for (int index = 0; index < m_spell.Length; ++index)
        {
            m_spell[index].OnTimer();
        }
    }

    public void SaveProfile()
    {
        var dictionary = KeyValueStorage.GrabDictionary("subs:sub:" + ProductID);
        // The stored dictionary is cleared before the four fields are written, so keys from an
        // earlier save don't linger.
        dictionary.BulkClear();

        dictionary.BulkSet("receipt", m_receipt);
        dictionary.BulkSet("startTimeStamp", m_startTimeStamp);
        dictionary.BulkSet("expiryTimeStamp", m_expiryTimeStamp);
        dictionary.BulkSet("processedTimeStamp", m_processedTimeStamp);

        dictionary.FinishBulk();
    }

    public bool TryLoadProfile()
    {
        DictionaryValue dictionary;
        // The fields are read through SafeGet defaults either way. Only the returned flag tells
        // whether the key existed, and ConstructFromProfile discards the object when it didn't.
        bool success = KeyValueStorage.TryGetKeyValue("subs:sub:" + ProductID, out dictionary);

        m_receipt = dictionary.SafeGet("receipt", string.Empty);
        m_startTimeStamp = dictionary.SafeGet("startTimeStamp", 0f);
        m_expiryTimeStamp = dictionary.SafeGet("expiryTimeStamp", 0f);
        m_processedTimeStamp = dictionary.SafeGet("processedTimeStamp", 0f);

        return success;
    }

    public static void ClearProfile(string subscriptionID)
    {
        DictionaryValue dictionary;
        bool success = KeyValueStorage.TryGetKeyValue("subs:sub:" + subscriptionID, out dictionary);

        if (success)
        {
            // Only an existing entry is cleared; an unknown ID does nothing.
            dictionary.Clear();
        }
    }

    public IEnumerator AttemptToReverify()
    {
        // Returns null instead of an enumerator when the receipt is empty, and
        // SubscriptionManager.ReVerifyReceipt checks for that before driving the result.
        if (m_receipt == string.Empty)
        {
            Debug.Log("SubscriptionManager: Receipt is dead");
            return null;
        }
        Debug.Log("SubscriptionManager: AttemptToReverify " + ProductID);
        // The returned enumerator is not run here; the caller steps through it.
        return ManagerCollection.Get<PurchaseManager>().ReverifySubscription(ProductID,m_receipt);
    }
}
