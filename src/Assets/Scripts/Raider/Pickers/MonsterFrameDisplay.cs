using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A monster's card frame: portrait, name, level and rarity frame.
/// </summary>
public class MonsterFrameDisplay : MonoBehaviour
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
    /// Shows the monster; at the given level, or its own level when none is given.
    /// </summary>
    public void SetDefender(Character character, int level = -1)
    {
        ICollectable collectable = character as ICollectable;
        if (collectable == null)
        {
            return;
        }

        if (level < 0)
        {
            level = collectable.Level;
        }

        if (m_levelText != null)
        {
            m_levelText.text = level.ToStringStandard();
        }

        if (m_nameText != null)
        {
            m_nameText.text = Localisation.Instance.Translate(LocalisationStrings.GetCollectableName(collectable));
        }

        if (m_framePopulator != null)
        {
            m_framePopulator.Populate(collectable);
        }

        ACollectableVisualDefinition visuals = ManagerCollection.Get<CollectableVisualsManager>().GetVisualsByCollectable(collectable);
        if (visuals != null && m_portraitImage != null)
        {
            CollectablePopulator.SetPortraitImage(visuals.PortraitSprite, visuals.PortraitSpriteKey, m_portraitImage, m_portraitImageLocalised);
        }
    }
}
