/*
 * Builds one LimitedTimeOfferDisplay per offer of the day that has bundle data. Updaters are
 * reused by position, and clones of a runtime template are made when more are needed. On each
 * refresh, every used updater has its old visuals destroyed and new ones instantiated, from the
 * icon collection or from the default template. Start creates the template, runs the first refresh
 * and subscribes to OnOffersUpdated, and OnDestroy unsubscribes. Updaters beyond the current count
 * are disabled and lose their visuals, but are kept for later reuse.
 */
using MelriLor.Bundles;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LimitedTimeOfferDisplaySpawner : MonoBehaviour
{
    [SerializeField]
    Transform m_updaterContainer;
    [SerializeField]
    GameObject m_defaultIconVisualsTemplate;
    [SerializeField]
    Transform m_visualsContainer;
    [SerializeField]
    OfferVisualCollection m_iconCollection;

    /// <summary>
    /// Updaters in slot order; this list only grows, and unused slots are disabled.
    /// </summary>
    List<LimitedTimeOfferDisplay> m_updaters = new List<LimitedTimeOfferDisplay>();

    LimitedTimeOfferDisplay m_updaterTemplate;

    LimitedTimeOfferManager m_offerManager;

    private void Start()
    {
        m_offerManager = ManagerCollection.Get<LimitedTimeOfferManager>();

        // Created at runtime as the source for Instantiate, so no prefab is needed for the
        // updater.
        GameObject updaterTemplate = new GameObject("LTO Updater Template");
        updaterTemplate.transform.SetParent(transform, false);

        m_updaterTemplate = updaterTemplate.AddComponent<LimitedTimeOfferDisplay>();

        // Populates once before subscribing, so offers already known are shown straight away.
        RefreshOffers();

        m_offerManager.OnOffersUpdated += RefreshOffers;
    }

    private void OnDestroy()
    {
        if(m_offerManager != null)
        {
            m_offerManager.OnOffersUpdated -= RefreshOffers;
        }
    }

    private void RefreshOffers()
    {
        if(m_offerManager == null)
        {
            return;
        }

        List<LimitedTimeOffer> todaysOffers = m_offerManager.GetTodaysOffers();
        // Counts only offers with bundle data, so slots are packed. For example, with offers A
        // (bundle), B (none) and C (bundle), A uses slot 0 and C uses slot 1.
        int displayIndex = 0;

        for (int i = 0; i < todaysOffers.Count; ++i)
        {
            LimitedTimeOfferDisplay updater = null;
            LimitedTimeOfferDisplayVisuals visuals = null;

            LimitedTimeOffer offerDefinition = todaysOffers[i];

            if(offerDefinition.BundleData != null)
            {
                if (displayIndex < m_updaters.Count)
                {
                    updater = m_updaters[displayIndex];
                }
                else
                {
                    updater = GameObject.Instantiate(m_updaterTemplate, m_updaterContainer);
                    m_updaters.Add(updater);
                }
                ++displayIndex;

                string iconID = null;

                // The bundle's icon takes priority; the event's icon is only read when the bundle
                // has none.
                if (!string.IsNullOrEmpty(offerDefinition.BundleData.IconID))
                {
                    iconID = offerDefinition.BundleData.IconID;
                }
                else if (!string.IsNullOrEmpty(offerDefinition.EventData.IconID))
                {
                    iconID = offerDefinition.EventData.IconID;
                }

                OfferVisualDefinition visualDefinition = null;

                if(iconID != null)
                {
                    visualDefinition = m_iconCollection.GetDefinitionByStringId(iconID, true);
                }

                // When no icon ID is found or the lookup returns null, the default visuals are
                // used. A definition with no template leaves visuals null and goes to the error
                // branch below.
                if(visualDefinition != null)
                {
                    GameObject visualsTemplate = visualDefinition.Template;

                    if(visualsTemplate != null)
                    {
                        GameObject visualsInstance = GameObject.Instantiate(visualsTemplate, m_visualsContainer);
                        visuals = visualsInstance.GetComponent<LimitedTimeOfferDisplayVisuals>();
                    }
                }
                else
                {
                    GameObject visualsTemplate = m_defaultIconVisualsTemplate;
                    GameObject visualsInstance = GameObject.Instantiate(visualsTemplate, m_visualsContainer);
                    visuals = visualsInstance.GetComponent<LimitedTimeOfferDisplayVisuals>();
                }
            }

            // Offers without bundle data never get an updater and are skipped here.
            if (updater == null)
            {
                continue;
            }

            if (updater.Visuals != null)
            {
                // The previous visuals, together with the click listener added on them, are
                // destroyed before the new ones are assigned.
                GameObject.Destroy(updater.Visuals.gameObject);
            }

            if (visuals != null)
            {
                updater.Visuals = visuals;
                updater.Populate(offerDefinition);
                updater.gameObject.SetActive(true);
            }
            else
            {
                // The updater is disabled but keeps its slot, so later offers still use the next
                // index.
                updater.gameObject.SetActive(false);

                DKCLog.Error("Missing visuals for offer with product ID: " + offerDefinition.ProductId);
            }
        }

        //disabled any old displays
        for (int i = displayIndex; i < m_updaters.Count; ++i)
        {
            LimitedTimeOfferDisplay updater = m_updaters[i];

            if (updater.Visuals != null)
            {
                GameObject.Destroy(updater.Visuals.gameObject);
            }

            updater.gameObject.SetActive(false);
        }
    }
}
