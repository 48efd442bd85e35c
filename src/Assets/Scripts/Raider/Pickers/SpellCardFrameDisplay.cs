using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A spell card's frame: picture, name, level and rarity frame.
/// </summary>
public class SpellCardFrameDisplay : MonoBehaviour
{
    [SerializeField]
    private Image m_portraitImage = null;

    [SerializeField]
    private LocaliseImage m_portraitImageLocalised = null;

    [SerializeField]
    private Text m_nameText = null;

    [SerializeField]
    private Text m_levelText = null;

    [SerializeField]
    private CollectableFramePopulator m_framePopulator = null;

    /// <summary>
    /// Shows the spell card; at the given level, or its own level when none is given.
    /// </summary>
    public void SetSpellCard(SpellCard spellCard, int level = -1)
    {
        if (spellCard == null)
        {
            return;
        }

        if (level < 0)
        {
            level = spellCard.Level;
        }

        if (m_levelText != null)
        {
            m_levelText.text = level.ToStringStandard();
        }

        if (m_nameText != null)
        {
            m_nameText.text = Localisation.Instance.Translate(LocalisationStrings.GetCollectableName(spellCard));
        }

        if (m_framePopulator != null)
        {
            m_framePopulator.Populate(spellCard);
        }

        ACollectableVisualDefinition visuals = ManagerCollection.Get<CollectableVisualsManager>().GetVisualsByCollectable(spellCard);
        if (visuals != null && m_portraitImage != null)
        {
            CollectablePopulator.SetPortraitImage(visuals.PortraitSprite, visuals.PortraitSpriteKey, m_portraitImage, m_portraitImageLocalised);
        }
    }
}
