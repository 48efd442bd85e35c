/*
 * Shows a banner for the spells currently active in PresentManager's spell controller, cycling
 * through them every m_rotationDelay seconds when more than one is active. Initialise subscribes
 * to language changes and to spell start and end events, and each of these rebuilds the list
 * through UpdatePresentBanner; Shutdown removes those subscriptions. Update advances the shown
 * index and rewrites the description every frame. The list stays null until Initialise runs, so
 * Update does nothing before then. Entering the Prestige section hides the content container.
 */
using MelriLor.Localisation;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CourierSpellDisplay : MonoBehaviour, IInitialised
{
    [SerializeField]
    GameObject m_contentContainer;

    [SerializeField]
    MelriLor.UI.SmartText m_spellText;
    [SerializeField]
    Animator m_animator;

    /// <summary>
    /// Taken from the spell controller on each UpdatePresentBanner; Update reads it every frame.
    /// </summary>
    List<ISpell> m_bannerActiveSpells;

    /// <summary>
    /// Position in m_bannerActiveSpells of the spell being shown; it must stay below Count whenever
    /// RefreshPresentBannerUI runs.
    /// </summary>
    int m_bannerSpellIndex;

    /// <summary>
    /// Seconds the current spell has been shown; it only accumulates while more than one spell is
    /// active.
    /// </summary>
    float m_visibleDeltaTime;

    [SerializeField]   
    float m_rotationDelay = 2f;

    /// <summary>
    /// Tracks whether the banner is animated in, so repeated show requests do not restart the
    /// animation.
    /// </summary>
    bool m_isShowingBanner;

    public void Initialise()
    {
        Localisation.OnLanguageChangedEvent += UpdatePresentBanner;
        ManagerCollection.Get<PresentManager>().OnIVISpellStart += UpdatePresentBanner;
        ManagerCollection.Get<PresentManager>().OnIVISpellEnded += UpdatePresentBanner;

        ManagerCollection.Get<SceneTransitionManager>().OnSectionEntered += OnSectionEntered;
        // Runs once straight away so the banner matches the spells already active when it
        // initialises.
        UpdatePresentBanner();
    }

    public void Shutdown()
    {
        Localisation.OnLanguageChangedEvent -= UpdatePresentBanner;
        ManagerCollection.Get<PresentManager>().OnIVISpellStart -= UpdatePresentBanner;
        ManagerCollection.Get<PresentManager>().OnIVISpellEnded -= UpdatePresentBanner;

        ManagerCollection.Get<SceneTransitionManager>().OnSectionEntered -= OnSectionEntered;
    }

    void Update()
    {
        if (m_bannerActiveSpells == null)
        {
            return;
        }

        if (m_bannerActiveSpells.Count > 1)
        {
            m_visibleDeltaTime += Time.deltaTime;
            // With the default 2 s delay, the index moves on once more than 2 s have built up; the
            // counter then resets to 0, dropping any overshoot.
            if (m_visibleDeltaTime > m_rotationDelay)
            {
                // Wraps back to the start, for example with 3 spells index 2 becomes 0.
                m_bannerSpellIndex = (m_bannerSpellIndex + 1) % m_bannerActiveSpells.Count;
                m_visibleDeltaTime = 0;
            }
        }

        if (m_bannerActiveSpells.Count > 0)
        {
            // Runs even with a single spell so the remaining-time text keeps updating.
            RefreshPresentBannerUI();
        }
    }

    private void OnSectionEntered(PopupType section)
    {
        // Hide when popup prestige, but don't hide if it's because the main area has been entered
        bool preventFromShowing = section == PopupType.Prestige && section != PopupType.None;

        // The container is shown only outside Prestige and only while at least one spell is
        // active.
        m_contentContainer.SetActive(!preventFromShowing && m_bannerActiveSpells.Count > 0);
    }

    void UpdatePresentBanner()
    {
        // Get list of effects and count to identify present active
        m_bannerActiveSpells = ManagerCollection.Get<PresentManager>().SpellController.ActiveSpells;
        // Clamps the old index into the new list, for example index 3 with 2 spells becomes 1. An
        // empty list gives -1, but that path returns below without reading the index. A non-empty
        // list is reset to 0 anyway.
        m_bannerSpellIndex = Math.Min(m_bannerSpellIndex, m_bannerActiveSpells.Count - 1);

        // If there's no present active, display nothing
        if (m_bannerActiveSpells.Count == 0)
        {
            ShowCourierSpellBanner(false);
            return;
        }

        m_bannerSpellIndex = 0;
        m_visibleDeltaTime = 0f;

        ShowCourierSpellBanner(true);

        // Fill textboxes with info
        RefreshPresentBannerUI();
    }

    void ShowCourierSpellBanner(bool show)
    {
        // Re-showing an already visible banner is skipped; hiding always passes through AnimateIn.
        if(show && m_isShowingBanner)
        {
            return;
        }

        // Animate banner.
        AnimateIn(show);
        m_isShowingBanner = show;
    }

    private void RefreshPresentBannerUI()
    {
        // Callers only reach this when Count is above 0 and the index has been reset or wrapped
        // into range.
        ISpell spell = m_bannerActiveSpells[m_bannerSpellIndex];
        spell = m_bannerActiveSpells[m_bannerSpellIndex];

        ISpellCaster caster = ManagerCollection.Get<PresentManager>().SpellController.Caster;

        // The caster, the spell's definition and its remaining effect time together build the full
        // localised line.
        m_spellText.SetText(LocalisationStrings.GetFullCourierSpellDescription(caster, spell.Definition, spell.EffectsTimeRemaining()));
    }

    /// <summary>
    /// Checks the effect's fields in a fixed order and returns the first one SpellHelper accepts.
    /// Speed and production multipliers come back as whole percentages, for example 1.5 gives 150.
    /// GenerateGoldSeconds comes back as floored seconds. If none is accepted it logs an error and
    /// returns -1.
    /// </summary>
    private int GetMultiplier(string effectId)
    {
        SpellEffectDefinition effectDefinition = ManagerCollection.Get<CharacterManager>().SpellEffectDatabase.GetDefinitionByStringId(effectId, true);

        if (SpellHelper.IsValidMultiplier(effectDefinition.TapDamageMultiplier)) { return Mathf.FloorToInt(effectDefinition.TapDamageMultiplier * 100); }
        if (SpellHelper.IsValidMultiplier(effectDefinition.GoldProductionSpeedMultiplier)) { return Mathf.FloorToInt(effectDefinition.GoldProductionSpeedMultiplier * 100); }
        if (SpellHelper.IsValidMultiplier(effectDefinition.GoldProductionMultiplier)) { return Mathf.FloorToInt(effectDefinition.GoldProductionMultiplier * 100); }
        if (SpellHelper.IsValidMultiplier(effectDefinition.GenerateGoldSeconds)) { return Mathf.FloorToInt(effectDefinition.GenerateGoldSeconds); }

        DKCLog.Error("Unhandled multiplier type for display in courier present spell effect.");
        return -1;
    }

    public void AnimateIn(bool active)
    {
        if (m_animator != null)
        {
            // The animator flag and the container's active state change together; both are skipped
            // when no animator is assigned.
            m_animator.SetBool("CourierEffectActive", active);
            m_contentContainer.SetActive(active);
        }
    }
}
