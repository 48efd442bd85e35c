/*
 * Resizes a fill rectangle to a fraction of a bounds rectangle along the axes enabled in the
 * inspector, keeping the fill's own size on the other axes.
 */
using UnityEngine;

public class PercentageFillBar : MonoBehaviour
{
    [SerializeField]
    private bool m_horizontalFill;

    [SerializeField]
    private bool m_verticalFill;

    [SerializeField]
    private RectTransform m_fillImage;

    [SerializeField]
    private RectTransform m_boundsRect;

    public void SetPercentage(float percent)
    {
        // For example, bounds of 200x40 with only horizontal fill and 0.25 give a width of 50 and
        // the fill's current height; 1.5 clamps to full width.
        percent = Mathf.Clamp01(percent);
        Vector2 newSizeValue = m_boundsRect.sizeDelta;

        if(m_horizontalFill)
        {
            newSizeValue.x *= percent;
        }
        else
        {
            newSizeValue.x = m_fillImage.sizeDelta.x;
        }

        if(m_verticalFill)
        {
            newSizeValue.y *= percent;
        }
        else
        {
            newSizeValue.y = m_fillImage.sizeDelta.y;
        }

        m_fillImage.sizeDelta = newSizeValue;
    }
}
