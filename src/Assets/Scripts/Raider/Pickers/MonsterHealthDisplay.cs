using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A monster's health bar.
/// </summary>
public class MonsterHealthDisplay : MonoBehaviour
{
    [SerializeField]
    private Image m_healthFill = null;

    [SerializeField]
    private Text m_healthText = null;

    public void SetDefender(Character character)
    {
        if (character == null)
        {
            return;
        }

        float ratio = Mathf.Clamp01(character.HealthRatio);

        if (m_healthFill != null)
        {
            m_healthFill.fillAmount = ratio;
        }

        if (m_healthText != null)
        {
            m_healthText.text = string.Format("{0}%", Mathf.RoundToInt(ratio * 100f));
        }
    }
}
