/*
 * Shows the super charger multiplier icon. It picks the serialized state whose IVIState equals the
 * raw multiplier, activates that state's parent and deactivates the others, and fills in the
 * remaining time and the multiplier text. RefreshIVIUI runs on enable, on updates to the IVIWheel
 * game area and on multiplier changes. Update keeps the timer within a second of the manager's
 * value and sends an impression event when the content becomes visible or the state changes.
 * Show(ShowWhen) sets the rule UpdateVisibility applies, and the content is always hidden while
 * the SuperCharger popup is current. When a charge-down animation completes, the display resets to
 * the first listed state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IVIDisplay : MonoBehaviour, IAnimationStateCompleteListener
{
    /// <summary>
    /// Hashed once so SetInteger avoids a string lookup on every refresh.
    /// </summary>
    private static readonly int s_multiplierAnimationParameter = Animator.StringToHash("multiplier");

    [Serializable]
    public class IVIDisplayState
    {
        public IVIState State;
        public GameObject Parent;
        public Text TimerText;
        public Text MultiplerText;
    }

    public enum IVIState
    {
        /// <summary>
        /// Values equal the raw multiplier, so the int cast in RefreshIVIUI selects the state. A
        /// raw value with no matching list entry, such as 6, deactivates every parent and leaves
        /// m_currentState as it was.
        /// </summary>
        Inactive = 1,
        X2 = 2,
        X3 = 3,
        X4 = 4,
        X5 = 5
    }

    public enum ShowWhen
    {
        /// <summary>
        /// Never hides the content; Always shows it; IfCTA shows it only while no multiplier is
        /// running.
        /// </summary>
        Never,
        Always,
        IfCTA
    }

    [SerializeField]
    Transform m_content;
    [SerializeField]
    DKCButton m_button;
    [SerializeField]
    Animator m_multiplierAnimator;
    [SerializeField]
    Animator m_currencyTextAnimator;
    [SerializeField]
    List<IVIDisplayState> m_iviStates;

    /// <summary>
    /// Last remaining time written to the timer text, compared against the manager's value in
    /// Update.
    /// </summary>
    double m_displayedTime = 0.0;
    IVIDisplayState m_currentState;

    SuperChargerManager m_superChargerManager;
    bool m_visible = false;

    /// <summary>
    /// MultiplierBonus decides whether the timer and text are filled in, while RawMultiplierBonus
    /// selects the state, the visibility and the effects.
    /// </summary>
    int m_displayedMultiplier = 1;
    int m_displayedMultiplierRaw = 1;

    ShowWhen m_showWhen = ShowWhen.Always;

    /// <summary>
    /// State seen on the previous frame, used to send an impression again when the state changes.
    /// </summary>
    IVIState m_previousState = IVIState.Inactive;

    void Start ()
	{
    }

	void Awake()
	{
		// Cached in Awake because OnEnable uses it and Awake runs first.
		m_superChargerManager = ManagerCollection.Get<SuperChargerManager>();
	}

    private void OnEnable()
    {
        RefreshIVIUI();
        // Applies the wheel area's current state before subscribing to later updates.
        OnGameAreaUpdated(ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.IVIWheel));
        ManagerCollection.Get<GameAreaManager>().OnGameAreaUpdated += OnGameAreaUpdated;
        m_superChargerManager.OnMultiplierChanged += RefreshIVIUI;
    }

    private void OnDisable()
    {
        ManagerCollection.Get<GameAreaManager>().OnGameAreaUpdated -= OnGameAreaUpdated;
        m_superChargerManager.OnMultiplierChanged -= RefreshIVIUI;
    }

    void Update ()
	{
        // No look chosen yet: the wheel's area is still locked (RefreshIVIUI picks one once it opens)
        if (m_currentState == null)
        {
            return;
        }

        if (m_displayedMultiplierRaw > 1)
        {
            // The timer is only tracked while the raw multiplier is above 1.
            double timeLeft = m_superChargerManager.MultiplierTimeRemaining;

            // Only update the timer if the discrepency is larger than a second
            if (Math.Abs(timeLeft - m_displayedTime) > 1.0 && m_currentState != null && m_currentState.TimerText != null)
            {
                // For example, with 60 shown and 58.7 remaining the gap is 1.3, so the text is
                // rewritten; smaller drifts are left alone.
                m_displayedTime = m_superChargerManager.MultiplierTimeRemaining;
                m_currentState.TimerText.SetText(m_displayedTime.TimeToString());
            }
        }

        // Send impression only when visbility changes
        if (m_content.gameObject.activeInHierarchy)
        {
            // An impression is sent when the content turns visible or the selected state changes
            // while it is visible.
            if (!m_visible || m_previousState != m_currentState.State)
            {
                CTAAnalyticGenerator.SendWheelIVIEvent(CTAAnalyticGenerator.CountType.Impression);
            }
            m_visible = true;
        }
        else
        {
            m_visible = false;
        }
        m_previousState = m_currentState.State;
    }

    private void RefreshIVIUI()
    {
        // If the area isn't unlocked, then the icon is hidden anyway - exit
        if (!ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.IVIWheel).IsAvailable)
        {
            // A locked wheel area leaves m_currentState null, which keeps Update idle.
            return;
        }

        m_displayedMultiplier = m_superChargerManager.MultiplierBonus;
        m_displayedMultiplierRaw = m_superChargerManager.RawMultiplierBonus;

        // Must follow the two reads above, because visibility depends on the new raw multiplier.
        UpdateVisibility();

        bool multiplierActive = m_displayedMultiplier > 1;
        // Find the UI state we should be in based on the multiplier
        IVIState state = (IVIState)m_displayedMultiplierRaw;

        for (int i = 0; i < m_iviStates.Count; i++)
        {
            if (m_iviStates[i].State == state)
            {
                m_currentState = m_iviStates[i];
                m_currentState.Parent.SetActive(true);

                // Ensure the clickable has its icon setting
                m_button.SetActiveSelectable(m_iviStates[i].Parent);

                // Update the animator for the multiplier change
                m_multiplierAnimator.SetInteger(s_multiplierAnimationParameter, m_displayedMultiplierRaw);

                // Setup the UI
                if (multiplierActive)
                {
                    // The timer and multiplier text are only filled in while MultiplierBonus is
                    // above 1; for example 3 displays as "3" followed by a smaller x.
                    m_displayedTime = m_superChargerManager.MultiplierTimeRemaining;
                    m_currentState.TimerText.SetText(m_displayedTime.TimeToString());
                    m_currentState.MultiplerText.SetText(m_displayedMultiplier.ToString() + "<size=52>x</size>");
                }
            }
            else
            {
                m_iviStates[i].Parent.SetActive(false);
            }
        }
        // Called after the state loop so the effect follows the same raw multiplier.
        RefreshSoftCurrencyFX();
    }

    private void OnGameAreaUpdated(IGameAreaState state)
    {
        if (state.GameArea == GameAreas.IVIWheel)
        {
            RefreshIVIUI();
        }
    }

    public void OnSuperChargerClicked()
    {
        ManagerCollection.Get<SceneTransitionManager>().ShowOrHidePopup(PopupType.SuperCharger);
    }

    public void Show(bool show)
    {
        // The flag is not read; this always applies ShowWhen.Always.
        Show(ShowWhen.Always);
    }
    public void Show(ShowWhen when)
    {
        m_showWhen = when;
        UpdateVisibility();
    }

    private void UpdateVisibility()
    {
        bool superChargerDisplaying = ManagerCollection.Get<SceneTransitionManager>().CurrentPopupOrSectionType == PopupType.SuperCharger;
        
        if (superChargerDisplaying)
        {
            m_content.gameObject.SetActive(false);
        }
        else
        {
            // For example, IfCTA with a raw multiplier of 3 hides the content, while a raw
            // multiplier of 1 shows it.
            if ((m_showWhen == ShowWhen.IfCTA && m_displayedMultiplierRaw < 2) || m_showWhen == ShowWhen.Always)
            {
                m_content.gameObject.SetActive(true);
            }
            else
            {
                m_content.gameObject.SetActive(false);
            }
        }
    }

    public void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // On either charge-down state, the first entry in the serialized list is shown whatever
        // its State, and all other entries are hidden.
        if (stateInfo.IsName("2x_charge_down") ||
            stateInfo.IsName("4x_charge_down"))
        {
            m_iviStates[0].Parent.SetActive(true);

            for (int i = 1;i < m_iviStates.Count;i++)
            {
                m_iviStates[i].Parent.SetActive(false);
            }

            RefreshSoftCurrencyFX();
        }
    }

    void RefreshSoftCurrencyFX()
    {
        // The soft currency effect runs only at a raw multiplier of 4 or more.
        m_currencyTextAnimator.SetBool("SoftCurrencyFX", m_displayedMultiplierRaw >= 4);
    }
}
