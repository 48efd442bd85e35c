/*
 * One row in the prestige menu's artifact list. Initialise binds an artifact and its owning menu
 * and sets the sprite. Refresh shows the level, the next upgrade cost or a max-level marker.
 * Pressing the row asks the menu to open that artifact's info view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactSelectItem : MonoBehaviour
{
    [SerializeField]
    private Image m_image = null;

    [SerializeField]
    private Text m_cost = null;
    [SerializeField]
    private Image m_costIcon = null;

    [SerializeField]
    private Text m_level = null;

    [SerializeField]
    private GameObject m_maxLevelIndicator = null;

    private Artifact m_artifact = null;
    private PrestigeMenuScreen m_prestigeMenu = null;

    public void Initialise(PrestigeMenuScreen menu, Artifact artifact)
    {
        m_artifact = artifact;
        m_prestigeMenu = menu;

        m_image.sprite = artifact.Sprite;
    }

    public void Refresh()
    {
        if(m_artifact != null)
        {
            gameObject.SetActive(true);
            if (m_artifact.Level == 0)
            {
                m_cost.SetVisible(false);
                m_level.SetVisible(false);
            }
            else
            {
                m_cost.text = NumberFormatterExtensions.CurrencyToString(m_artifact.NextUpgradeCost, 0, true, false);
                m_level.text = m_artifact.Level.ToString();
                m_level.SetVisible(true);
            }
            // These run after the level branch. The cost and its icon are active only below max
            // level, and the max marker only at max level.
            m_cost.gameObject.SetActive(!m_artifact.IsMaxLevel);
            m_costIcon.gameObject.SetActive(!m_artifact.IsMaxLevel);
            m_maxLevelIndicator.SetActive(m_artifact.IsMaxLevel);
        }
        else
        {
            // A row with no bound artifact hides itself.
            gameObject.SetActive(false);
        }
    }

    public void ArtifactPressed()
    {
        m_prestigeMenu.OpenArtifactInfo(m_artifact);
    }
}
