using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the overlays (health bars) that follow raiders and traps during a raid, and keeps them on their targets.
/// Overlays are reused once their target is gone.
/// </summary>
public class RaiderUIManager : MonoBehaviour
{
    [SerializeField]
    private RaiderUI m_raiderUITemplate = null;

    [SerializeField]
    private RaiderHealthUI m_raiderHealthTemplate = null;

    [SerializeField]
    private TrapUI m_trapUITemplate = null;

    [SerializeField]
    private TrapHealthUI m_trapHealthTemplate = null;

    [SerializeField]
    private Transform m_container = null;

    private readonly List<RaiderUI> m_activeRaiderUIs = new List<RaiderUI>();
    private readonly List<RaiderUI> m_freeRaiderUIs = new List<RaiderUI>();
    private readonly List<TrapUI> m_activeTrapUIs = new List<TrapUI>();
    private readonly List<TrapUI> m_freeTrapUIs = new List<TrapUI>();

    private bool m_isInitialised = false;

    public void Initialise()
    {
        if (m_raiderUITemplate != null)
        {
            m_raiderUITemplate.gameObject.SetActive(false);
        }
        if (m_trapUITemplate != null)
        {
            m_trapUITemplate.gameObject.SetActive(false);
        }
        m_isInitialised = true;
    }

    public void Shutdown()
    {
        m_isInitialised = false;
        m_activeRaiderUIs.Clear();
        m_freeRaiderUIs.Clear();
        m_activeTrapUIs.Clear();
        m_freeTrapUIs.Clear();
    }

    public RaiderUI AttachUI(RaidAttacker attacker)
    {
        RaiderUI ui = TakeFree(m_freeRaiderUIs);
        if (ui == null)
        {
            ui = Instantiate(m_raiderUITemplate, Container, false);
            ui.Initialise(m_raiderHealthTemplate);
        }

        ui.gameObject.SetActive(true);
        ui.SetTarget(attacker);
        m_activeRaiderUIs.Add(ui);
        return ui;
    }

    public TrapUI AttachUI(RaidTrap trap)
    {
        TrapUI ui = TakeFree(m_freeTrapUIs);
        if (ui == null)
        {
            ui = Instantiate(m_trapUITemplate, Container, false);
            ui.Initialise(m_trapHealthTemplate);
        }

        ui.gameObject.SetActive(true);
        ui.SetTarget(trap);
        m_activeTrapUIs.Add(ui);
        return ui;
    }

    public void DetachUI(RaiderUI ui, RaidAttacker attacker)
    {
        if (ui == null || ui.Target != attacker)
        {
            return;
        }

        m_activeRaiderUIs.Remove(ui);
        ui.SetTarget(null);
        ui.gameObject.SetActive(false);
        ui.transform.SetParent(Container, false);
        m_freeRaiderUIs.Add(ui);
    }

    public void DetachUI(TrapUI ui, RaidTrap trap)
    {
        if (ui == null || ui.Target != trap)
        {
            return;
        }

        m_activeTrapUIs.Remove(ui);
        ui.SetTarget(null);
        ui.gameObject.SetActive(false);
        ui.transform.SetParent(Container, false);
        m_freeTrapUIs.Add(ui);
    }

    private void LateUpdate()
    {
        if (!m_isInitialised)
        {
            return;
        }

        for (int i = m_activeRaiderUIs.Count - 1; i >= 0; i--)
        {
            RaiderUI ui = m_activeRaiderUIs[i];
            if (ui == null || ui.Target == null)
            {
                m_activeRaiderUIs.RemoveAt(i);
                continue;
            }
            ui.TrackTarget();
        }

        for (int i = m_activeTrapUIs.Count - 1; i >= 0; i--)
        {
            TrapUI ui = m_activeTrapUIs[i];
            if (ui == null || ui.Target == null)
            {
                m_activeTrapUIs.RemoveAt(i);
                continue;
            }
            ui.TrackTarget();
        }
    }

    private Transform Container
    {
        get { return m_container != null ? m_container : transform; }
    }

    private static T TakeFree<T>(List<T> free) where T : Component
    {
        while (free.Count > 0)
        {
            T ui = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            if (ui != null)
            {
                return ui;
            }
        }
        return null;
    }
}
