/*
 * Decides which limited-time offer popups to show and shows them one at a time. Each offer is
 * checked against its display frequency and a per-product record of when its popup was last shown,
 * then held in a queue that keeps one entry per event ID. DisplayCoroutine moves that queue into a
 * working list and runs each popup in turn. The popup reports back through OnDisplayPopup, which
 * stamps the server time and asks the profile to save. The show-time record is written to and read
 * from key-value storage under "dkc:ltopc".
 */
using MelriLor;
using MelriLor.Core.Storage;
using MelriLor.PCubed.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LTOPopupControlller : MonoBehaviour, IProfileDelegate
{
    [SerializeField]
    private OfferVisualCollection m_popupCollection;

    //determine if the local player has seen the display offer, and needs it again
    private Dictionary<string, double> m_lastShowTimes = new Dictionary<string, double>();

    //The queue of offers, pushed on by the shop and events
    private List<ToDisplay> m_toDisplay = new List<ToDisplay>();
    /// <summary>
    /// Non-empty while a DisplayCoroutine pass runs, and any other pass waits until it is empty
    /// again.
    /// </summary>
    private List<ToDisplay> m_beingDisplayed = new List<ToDisplay>(); //things we are currently going through

    //Still in boot, prevent spam by default
    private bool m_bootLoad = true;

    public bool OfferPopupQueued { get { return m_toDisplay.Count > 0; } }

    //note - passing in the offer here, so it has the correct bundle data
    public void QueueToDisplayOfferPopup(LimitedTimeOffer offer, LimitedTimeOfferPopup.Origin origin, bool forceShow = false)
    {
        if (offer == null || offer.IsExpired)
            return;

        //NOTE: Was getting the offer by EventID from the data, but a product can have multiple offers with the same EventID on a given date.
        //Tracking by product ID supercedes the old way

        TimeService timeService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<TimeService>();
        double lastShowTimeRaw = 0;
        DateTime lastShowTime = DateTime.MinValue;
        DateTime now = timeService.ComputedCurrentServerTime;
        TimeSpan delta = TimeSpan.MinValue;
        bool hasLastTime = false;
        if (m_lastShowTimes.TryGetValue(offer.ProductId, out lastShowTimeRaw))
        {
            lastShowTime = DKCTime.ToDateTime(lastShowTimeRaw);
            delta = now.Subtract(lastShowTime);
            hasLastTime = true;
        }

        //determine the frequency
        bool show = true;

        // forceShow skips the frequency rules entirely, and a frequency value not listed below
        // leaves show as true.
        if (!forceShow)
        {
            switch (offer.DisplayFrequency)
            {
                case PopupDisplayFrequency.EverySession:
                    // While m_bootLoad is still set, every such offer passes. Once any offer has
                    // been queued it is cleared, so later calls only pass offers that have never
                    // been shown.
                    show = m_bootLoad || !hasLastTime;
                    break;
                case PopupDisplayFrequency.Never:
                    show = false;
                    break;
                case PopupDisplayFrequency.FirstSessionOfDay:
                    // Compares the day of the month only: last shown on the 5th and now the 6th
                    // gives true, and the same day number gives false.
                    show = !hasLastTime || (now.Day != lastShowTime.Day);
                    break;
                case PopupDisplayFrequency.FirstEventSession:
                    show = !hasLastTime;
                    break;
            }
        }

        if (!show)
            return;
        
        QueueToDisplay(offer, origin);
        m_bootLoad = false;

        if (forceShow)
        {
            // A forced offer starts a pass straight away. If a pass is already running, the new
            // one waits for it to end and then takes whatever is queued by then.
            StartCoroutine(DisplayCoroutine());
        }
    }

    private void QueueToDisplay(LimitedTimeOffer offer, LimitedTimeOfferPopup.Origin origin)
    {
        if (offer == null || offer.IsExpired)
        {
            if (offer != null)
                DKCLog.Debug("**LTO** Offer expired for " + offer.ProductId);
            return;
        }


        DKCLog.Debug("**LTO** Queueing offer popup for " + offer.ProductId);

        //replace any offers with the same event id, they are replaced with the latest
        for (int i = m_toDisplay.Count - 1; i >= 0; i--)
        {
            if (m_toDisplay[i].offer.EventID == offer.EventID)
            {
                m_toDisplay.RemoveAt(i);
                break;
            }
        }

        ToDisplay toDisplay = new ToDisplay();
        toDisplay.offer = offer;
        toDisplay.origin = origin;
        m_toDisplay.Add(toDisplay);
    }

    private IEnumerator DisplayOfferPopup(LimitedTimeOffer offer, LimitedTimeOfferPopup.Origin origin)
    {
        if (offer == null || offer.IsExpired)
        {
            DKCLog.Warning("**LTO** Offer expired");
            yield break;
        }

        DKCLog.Debug("**LTO** Displaying offer popup for " + offer.ProductId);

        //cannot create while in tutorial
        if (origin != LimitedTimeOfferPopup.Origin.NUFpopup && ManagerCollection.Get<TutorialManager>().IsTutorialActive())
        {
            DKCLog.Debug("**LTO** Tutorial active, cant show offer " + offer.ProductId);
            yield break;
        }

        string popupVisualsId = null;
        // The bundle's PopupID wins over the event's. If neither is set, no definition is looked
        // up and the error branch below runs.
        if (!string.IsNullOrEmpty(offer.BundleData.PopupID))
        {
            popupVisualsId = offer.BundleData.PopupID;
        }
        else if (!string.IsNullOrEmpty(offer.EventData.PopupID))
        {
            popupVisualsId = offer.EventData.PopupID;
        }

        OfferVisualDefinition visualDefinition = null;
        if (popupVisualsId != null)
        {
            visualDefinition = m_popupCollection.GetDefinitionByStringId(popupVisualsId, true);
        }

        GameObject visualsPrefab = null;

        if (visualDefinition != null)
        {
            visualsPrefab = visualDefinition.Template;
        }

        if(visualsPrefab != null)
        {
            var popupType = PopupType.LimitedTimeEvent;
            // Waits until the popup finishes. OnDisplayPopup is handed over as the callback that
            // records the show time.
            yield return StartCoroutine(LimitedTimeOfferPopup.ShowCoroutine(this, popupType, visualsPrefab, origin, offer, OnDisplayPopup));
        }
        else
        {
            DKCLog.Error("**LTO** No visual prefab defined for offer " + offer.ProductId + ", PopupID: " + (popupVisualsId ?? string.Empty));
            yield break;
        }
    }

    public void OnDisplayPopup(string productID)
    {
        m_lastShowTimes[productID] = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<TimeService>().ComputedCurrentServerTimeRaw;
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    public IEnumerator DisplayCoroutine(LimitedTimeOfferPopup.Origin originOverride = LimitedTimeOfferPopup.Origin.none)
    {
        // Only one pass works at a time. For example, three forced offers queued in one frame
        // start three coroutines. The first takes offer one and the others wait. Whichever of them
        // resumes first takes offers two and three, leaving the last with nothing to show.
        while(m_beingDisplayed.Count > 0)
        {
            yield return 0;
        }

        // Offers queued while this pass runs stay in m_toDisplay for the next pass.
        m_beingDisplayed.AddRange(m_toDisplay);
        m_toDisplay.Clear();

        DKCLog.Debug("**LTO** DisplayCoroutine called");

        for (int i = 0; i < m_beingDisplayed.Count; i++)
        {
            LimitedTimeOffer offer = m_beingDisplayed[i].offer;
            // Origin.none means each entry keeps the origin it was queued with.
            LimitedTimeOfferPopup.Origin origin = originOverride == LimitedTimeOfferPopup.Origin.none ? m_beingDisplayed[i].origin : originOverride;

            yield return StartCoroutine(DisplayOfferPopup(offer, origin));
        }

        m_beingDisplayed.Clear();
    }

    public void QueueToDisplayOfferPopups(List<LimitedTimeOffer> offers, LimitedTimeOfferPopup.Origin origin, bool forceShow = false)
    {
        DKCLog.Debug("**LTO** ShowOfferPopups called");

        for (int i = 0; i < offers.Count; i++)
        {
            QueueToDisplayOfferPopup(offers[i], origin, forceShow);
        }
    }

    public void OnLTOExpired(LimitedTimeOffer offer)
    {
        // Forgetting the show time makes the product count as never shown for its next offer.
        if (m_lastShowTimes.ContainsKey(offer.ProductId))
        {
            m_lastShowTimes.Remove(offer.ProductId);
        }
    }

    private struct ToDisplay
    {
        public LimitedTimeOffer offer;
        public LimitedTimeOfferPopup.Origin origin;
    }

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        DictionaryValue dict = KeyValueStorage.GrabDictionary("dkc:ltopc");
        // Stored entries are cleared first, so products removed from the record don't linger in
        // storage.
        dict.BulkClear();
        foreach (string key in m_lastShowTimes.Keys)
        {
            dict.BulkSet(key, m_lastShowTimes[key]);
        }
        dict.FinishBulk();
    }

    public void LoadProfile()
    {
        // Cleared first, so a missing key leaves no show times at all.
        m_lastShowTimes.Clear();

        DictionaryValue dict;
        if (KeyValueStorage.TryGetKeyValue<DictionaryValue>("dkc:ltopc", out dict))
        {
            foreach (string key in dict.Keys)
            {
                m_lastShowTimes.Add(key, (double)dict[key]);
            }
        }
    }

    public void PostLoadProfile()
    {

    }
}
