using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A trap's card frame: picture, name, level and charges.
/// </summary>
public class TrapFrameDisplay : MonoBehaviour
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
    private GameObject m_chargesContainer = null;

    [SerializeField]
    private Text m_chargesText = null;

    /// <summary>
    /// Shows the trap at the given level, with its charges when asked.
    /// </summary>
    public void SetTrap(Trap trap, int level, bool showCharges)
    {
        if (trap == null)
        {
            return;
        }

        if (m_levelText != null)
        {
            m_levelText.text = level.ToStringStandard();
        }

        if (m_nameText != null)
        {
            m_nameText.text = Localisation.Instance.Translate(LocalisationStrings.GetCollectableName(trap));
        }

        if (m_chargesContainer != null)
        {
            m_chargesContainer.SetActive(showCharges);
        }
        if (showCharges && m_chargesText != null)
        {
            m_chargesText.text = string.Format("{0}/{1}", trap.Charges, trap.MaxCharges);
        }

        ACollectableVisualDefinition visuals = ManagerCollection.Get<CollectableVisualsManager>().GetVisualsByCollectable(trap);
        if (visuals != null && m_portraitImage != null)
        {
            CollectablePopulator.SetPortraitImage(visuals.PortraitSprite, visuals.PortraitSpriteKey, m_portraitImage, m_portraitImageLocalised);
        }
    }
}
