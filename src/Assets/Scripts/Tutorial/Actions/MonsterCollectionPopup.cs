using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The monster collection: a scrolling list of defender cards, which the tutorial can scroll to bring one card into view.
/// </summary>
public class MonsterCollectionPopup : Popup
{
    [SerializeField]
    private ScrollRect m_scrollRect;

    private RectTransform m_lerpTarget;

    public void SetLerpTarget(RectTransform target)
    {
        m_lerpTarget = target;
    }

    /// <summary>Scrolls the list over the given seconds until the lerp target sits where the list is anchored.</summary>
    public IEnumerator PerformNUFLerp(float duration)
    {
        if (m_lerpTarget == null || m_scrollRect == null || m_scrollRect.content == null)
        {
            yield break;
        }

        RectTransform content = m_scrollRect.content;
        Vector2 start = content.anchoredPosition;
        Vector3 offset = m_lerpTarget.position - m_scrollRect.transform.position;
        Vector2 end = m_scrollRect.vertical ? new Vector2(start.x, start.y - offset.y) : new Vector2(start.x - offset.x, start.y);

        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration);
            content.anchoredPosition = start + (end - start) * t;
            yield return null;
        }

        content.anchoredPosition = end;
        m_lerpTarget = null;
    }
}
