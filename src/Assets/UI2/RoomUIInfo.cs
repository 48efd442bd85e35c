/*
 * Shows a generator's count, its progress toward the next level and its star pips. `Initialise`
 * must set the generator before any refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using Clicker.Core;

#pragma warning disable 0649 // disables warning about [SerializeField] field never being initialised
public class RoomUIInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject m_contentParent = null;

    [SerializeField]
    private GameObject m_levelGroup = null;

    [SerializeField]
    private Text m_count = null;

    [SerializeField]
    private Image m_countSlider = null;

    [SerializeField]
    private Pip[] m_pips = null;

    private CurrencyGenerator m_generator = null;

    public void Initialise(CurrencyGenerator generator)
    {
        m_generator = generator;
    }

    public void EnableUI(bool enable)
    {
        m_contentParent.SetActive(enable);
    }

    public void SetLevelVisibility(bool visible)
    {
        m_levelGroup.SetActive(visible);
    }

    public void Refresh()
    {
        RefreshLevel();
        RefreshRarity();
    }

    public void RefreshLevel()
    {
        var levelDefinition = m_generator.CurrentLevel;
        m_count.text = m_generator.Count.ToString();

        // `InverseLerp` clamps to 0..1. For example, `Count` 10, `NextCount` 25 and a count of 16
        // give a fill of 0.4.
        m_countSlider.fillAmount = Mathf.InverseLerp(levelDefinition.Count, levelDefinition.NextCount, m_generator.Count);
    }

    public void RefreshRarity()
    {
        for (int i = 0; i < m_pips.Length; i++)
        {
            // Lights the first `StarCount` pips: 2 stars across 5 pips lights pips 0 and 1. Stars
            // beyond the pip count are ignored.
            bool pipActive = i < m_generator.CurrentLevel.StarCount;

            m_pips[i].Top.SetActive(pipActive);
        }
    }

    /// <summary>
    /// A serialisable pip entry that exposes the object lit for a star.
    /// </summary>
    [System.Serializable]
    public class Pip
    {
        [SerializeField]
        private GameObject m_top = null;

        public GameObject Top { get { return m_top; } }
    }
}
#pragma warning restore 0649 // restores warning about [SerializeField] field never being initialised
