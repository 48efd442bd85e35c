/*
 * A raider health bar that fills two images with a 0 to 1 fraction and shows the green container
 * at 0.25 and above, the red one below it, plus an optional value text.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class RaiderHealthUI : MonoBehaviour
{
    [SerializeField]
    private Image m_healthBarGreen = null;
    [SerializeField]
    private GameObject m_healthBarGreenContainer = null;
    [SerializeField]
    private Image m_healthBarRed = null;
    [SerializeField]
    private GameObject m_healthBarRedContainer = null;
    [SerializeField]
    private Text m_valueText = null;

    public void Reset()
    {
        // Full health: green bar, fill 1.
        SetValue(1.0f);
    }

    public void SetValue(float value)
    {
        m_healthBarGreen.fillAmount = value;
        m_healthBarRed.fillAmount = value;
        m_healthBarGreenContainer.SetActive(value >= 0.25f);
        m_healthBarRedContainer.SetActive(value < 0.25f);

        if (m_valueText != null)
        {
            // Shows the raw fraction, such as "0.5".
            m_valueText.text = value.ToString();
        }
    }

    public void SetValue(float current, float max)
    {
        // 20 of 100 gives 0.2, below 0.25, so the red container is shown, while the text shows the
        // current value "20".
        float value = MathsUtils.SafeDivideOr1(current, max);
        m_healthBarGreen.fillAmount = value;
        m_healthBarRed.fillAmount = value;
        m_healthBarGreenContainer.SetActive(value >= 0.25f);
        m_healthBarRedContainer.SetActive(value < 0.25f);

        if (m_valueText != null)
        {
            m_valueText.text = current.ToString();
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
