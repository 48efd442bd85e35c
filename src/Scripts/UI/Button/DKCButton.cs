using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's button: a Clickable with a normal, disabled and call-to-action look, a label, and press/release events for its sounds.
/// </summary>
public class DKCButton : Clickable
{
    public enum ButtonStates
    {
        Normal,
        Disabled,
        CTA
    }

    [Serializable]
    public class StateVisual
    {
        public ButtonStates State;
        public GameObject Root;
    }

    [SerializeField]
    private ButtonStates m_state = ButtonStates.Normal;

    [SerializeField]
    private List<StateVisual> m_stateVisuals = new List<StateVisual>();

    // Every label of the button, one per state look
    [SerializeField]
    private List<Text> m_labels = new List<Text>();

    // The labels that show a given value (a price, a cost), when the button has some apart from its title
    [SerializeField]
    private List<Text> m_specifiedTexts = new List<Text>();

    private GameObject m_activeSelectable = null;

    public event Action OnButtonPressed;
    public event Action OnButtonReleased;

    public ButtonStates CurrentState
    {
        get { return m_state; }
    }

    public GameObject ActiveSelectable
    {
        get { return m_activeSelectable; }
    }

    private void Awake()
    {
        OnClick.AddListener(HandleClick);
        RefreshVisuals();
    }

    private void OnDestroy()
    {
        OnClick.RemoveListener(HandleClick);
    }

    private void HandleClick(Vector3 position)
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }

        if (OnButtonReleased != null)
        {
            OnButtonReleased();
        }
    }

    public void SetState(ButtonStates state)
    {
        m_state = state;

        // A disabled button takes no taps
        enabled = state != ButtonStates.Disabled;

        RefreshVisuals();
    }

    /// <summary>
    /// Chooses which of the button's graphics reacts to presses (the one showing now).
    /// </summary>
    public void SetActiveSelectable(GameObject selectable)
    {
        m_activeSelectable = selectable;
    }

    public void SetText(string text)
    {
        List<Text> labels = GetLabels();
        for (int i = 0; i < labels.Count; i++)
        {
            if (labels[i] != null)
            {
                labels[i].text = text;
            }
        }
    }

    public void SetSpecifiedText(string text)
    {
        if (m_specifiedTexts.Count == 0)
        {
            SetText(text);
            return;
        }

        for (int i = 0; i < m_specifiedTexts.Count; i++)
        {
            if (m_specifiedTexts[i] != null)
            {
                m_specifiedTexts[i].text = text;
            }
        }
    }

    public void SetLocalisedText(string key)
    {
        List<Text> labels = GetLabels();
        for (int i = 0; i < labels.Count; i++)
        {
            if (labels[i] != null)
            {
                labels[i].SetLocalisedText(key);
            }
        }
    }

    private List<Text> GetLabels()
    {
        if (m_labels.Count == 0)
        {
            m_labels.AddRange(GetComponentsInChildren<Text>(true));
        }
        return m_labels;
    }

    private void RefreshVisuals()
    {
        for (int i = 0; i < m_stateVisuals.Count; i++)
        {
            StateVisual visual = m_stateVisuals[i];
            if (visual.Root != null)
            {
                visual.Root.SetActive(visual.State == m_state);
            }
        }
    }
}
