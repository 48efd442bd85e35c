/*
 * Fills a detail view for one artifact: its sprite and level, a level-up button priced against the
 * prestige wallet, and localised title, spell description and flavour text. Each optional part is
 * skipped when its reference is unset. Initialize stores the artifact and populates the view.
 * LevelUpPressed upgrades the artifact through ArtifactManager and, on success, refreshes this
 * view and the owning prestige menu.
 */
using UnityEngine;
using UnityEngine.UI;

using MelriLor.UI;
using MelriLor.Localisation;

public class ArtifactItemView : MonoBehaviour
{
    [SerializeField]
    private PrestigeMenuScreen m_prestigeMenu = null;

    [Header("Artifacts")]
    [SerializeField]
    private Image m_image = null;

    [SerializeField]
    private Button m_levelUpButton = null;

    [SerializeField]
    private DKCButton m_levelUpDKCButton = null;

    [SerializeField]
    private SmartText[] m_levelUpButtonText = null;

    [SerializeField]
    private Text m_levelText = null;

    [SerializeField]
    private LocaliseText m_titleText = null;

    [SerializeField]
    private SmartText m_descriptionText = null;

    [SerializeField]
    private LocaliseText m_flavourText = null;

    private Artifact m_artifact = null;

    public void Initialize(Artifact artifact)
    {
        m_artifact = artifact;

        Populate();
    }

    /// <summary>
    /// Reads m_artifact, so Initialize must have been called first.
    /// </summary>
    public void Populate()
    {
        m_image.SetImage(m_artifact.Sprite);

        m_levelText.SetText(m_artifact.Level.ToString());

        if(m_levelUpButton != null)
        {
            // Below max level, the button is enabled only if the wallet can afford
            // NextUpgradeCost, and every label shows that cost. At max level the button is
            // disabled and the labels show the max text instead.
            if(!m_artifact.IsMaxLevel)
            {
                int cost = m_artifact.NextUpgradeCost;

                if (SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).CanAfford(cost))
                {
                    m_levelUpDKCButton.SetState(DKCButton.ButtonStates.Normal);
                }
                else
                {
                    m_levelUpDKCButton.SetState(DKCButton.ButtonStates.Disabled);
                }

                if (m_levelUpButtonText != null)
                {
                    for (int i = 0; i < m_levelUpButtonText.Length; i++)
                    {
                        m_levelUpButtonText[i].SetLocalisedText("LEVEL_UP_RELIC", NumberFormatterExtensions.CurrencyToString(cost));
                    }
                }
            }
            else
            {
                m_levelUpDKCButton.SetState(DKCButton.ButtonStates.Disabled);

                if (m_levelUpButtonText != null)
                {
                    for (int i = 0; i < m_levelUpButtonText.Length; i++)
                    {
                        m_levelUpButtonText[i].SetLocalisedText("MULTIBUY_MAX");
                    }
                }
            }
        }

        if (m_titleText != null)
            m_titleText.SetKey(LocalisationStrings.GetArtifactName(m_artifact.Definition.ID));

        if (m_descriptionText != null)
        {
            // The description combines the artifact with the spell definition found by its SpellID
            // in the character manager's spell database.
            SpellDefinition spellDefinition = ManagerCollection.Get<CharacterManager>().SpellDatabase.GetDefinitionByStringId(m_artifact.Definition.SpellID);
            m_descriptionText.SetText(LocalisationStrings.GetFullSpellDescription(m_artifact, spellDefinition));
        }

        if(m_flavourText != null)
            m_flavourText.SetKey(LocalisationStrings.GetArtifactDescription(m_artifact.Definition.ID));
    }

    public void LevelUpPressed()
    {
        if (ManagerCollection.Get<ArtifactManager>().UpgradeArtifact(m_artifact))
        {
            ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_ConjureConfirm);
            Populate();

            // m_prestigeMenu is optional. When it is set, the menu plays its level-up animation
            // and recomputes its reward texts and prestige button state.
            if(m_prestigeMenu != null)
            {
                m_prestigeMenu.PlayRelicLevelUp();
                m_prestigeMenu.RefreshPrestigeTexts();
            }
        }
    }
}
