/*
 * Shows tap-attack images in turn. PlayNext hides the image on screen, enables the next one, and
 * hides that one again after m_visibleSeconds, when Visible turns false. The caller passes back
 * the returned index; with three images, 2 gives 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// randomly display attack animations upon a tap.
/// </summary>
public sealed class TapDamageAnimator : MonoBehaviour
{
    [SerializeField] private Image[] m_images;
    [SerializeField] private Animation[] m_animations;

    [SerializeField] private float m_visibleSeconds = .5f;
    private int m_displaying = -1;

    public bool Visible { get { return m_displaying != -1; } }

    public int PlayNext(int previousIndex)
    {
        // Stopping the earlier hide coroutine keeps it from clearing m_displaying for the newly
        // shown image.
        StopAllCoroutines();

        int nextIndex = previousIndex + 1;
        if (nextIndex >= m_images.Length)
        {
            nextIndex = 0;
        }

        if (m_displaying != -1)
        {
            m_images[m_displaying].enabled = false;
        }
        m_displaying = nextIndex;

        var nextImage = m_images[nextIndex];
        StartCoroutine(PlayAnimationCoroutine(nextImage));

        return nextIndex;
    }

    private IEnumerator PlayAnimationCoroutine(Animation anim)
    {
        anim.Play();
        while (anim.isPlaying)
        {
            yield return 0;
        }

        m_displaying = -1;
    }

    private IEnumerator PlayAnimationCoroutine(Image image)
    {
        image.enabled = true;

        yield return new WaitForSeconds(m_visibleSeconds);
        
        image.enabled = false;
        m_displaying = -1;
    }
}
