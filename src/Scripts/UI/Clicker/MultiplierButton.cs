/*
 * Shows the current multi-buy multiplier on a button and cycles it when pressed. A cached stage
 * lets Update spot changes made from anywhere and redraw the label, while prestige,
 * generator-purchase and language events also trigger redraws. The background sprite shows whether
 * any generator is unlocked. The toggle checks that count again itself, so the sprite alone does
 * not block presses.
 */
using Clicker.Core;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

public class MultiplierButton : MonoBehaviour
{
    [SerializeField]
    private Text m_multiplierText;

    [SerializeField]
    private HitArea m_hitArea;

    [SerializeField]
    private Sprite m_backgroundDisabled;

    [SerializeField]
    private Sprite m_backgroundNormal;

    [SerializeField]
    private Image m_background;

    /// <summary>
    /// Stage last drawn by Refresh. Update compares it with the live stage, so a change from any
    /// source redraws the label once.
    /// </summary>
    private EnvironmentContext.MultiBuyStages m_multiBuyStage;

    private void Start()
    {
        Localisation.OnLanguageChangedEvent += Refresh;
        m_multiBuyStage = EnvironmentManager.Context.MultiBuyStage;
        Refresh();
    }

    private void OnEnable()
    {
        ManagerCollection.Get<PrestigeManager>().OnPrestigeVisualPass += OnPrestige;
        ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased += OnGeneratorPurchased;
        UpdateDisabled();
        Refresh();
    }

    private void OnDisable()
    {
        ManagerCollection.Get<PrestigeManager>().OnPrestigeVisualPass -= OnPrestige;
        ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased -= OnGeneratorPurchased;
    }

    private void OnPrestige()
    {
        Refresh();
        UpdateDisabled();
    }

    private void OnGeneratorPurchased(CurrencyGenerator generator, int increase)
    {
        UpdateDisabled();
    }

    private void UpdateDisabled()
    {
        // Only swaps the background sprite; presses still reach _ToggleMultiplier, which applies
        // the same unlocked-count test.
        SetEnabled(ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorsUnlocked > 0);
    }

    private void SetEnabled(bool enabled)
    {
        m_background.sprite = enabled ? m_backgroundNormal : m_backgroundDisabled;
    }

    private void Update()
    {
        // Polling waits until the profile reports it is loaded.
        if (!SingletonInstance<Profile>.Instance.IsLoaded)
        {
            return;
        }
        if (m_multiBuyStage != EnvironmentManager.Context.MultiBuyStage)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        if (EnvironmentManager.Context.MultiBuyStage == EnvironmentContext.MultiBuyStages.Max)
        {
            m_multiplierText.SetLocalisedText("MULTIBUY_MAX");
        }
        else
        {
            m_multiplierText.SetText($"<size=9>x</size>{EnvironmentManager.Context.MultiBuyValue}");
        }
        m_multiBuyStage = EnvironmentManager.Context.MultiBuyStage;
    }

    //Called By Button
    public void _ToggleMultiplier()
    {
        // With no generator unlocked, the stage is forced back to X1 instead of cycling.
        if (ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorsUnlocked > 0)
        {
            EnvironmentManager.Context.ToggleMultiBuyStage();
        }
        else
        {
            EnvironmentManager.Context.SetMultiBuyStage(EnvironmentContext.MultiBuyStages.X1);
        }
        Refresh();
    }
}
