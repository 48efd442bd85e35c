using UnityEngine;

/// <summary>
/// The box around a character's visual that taps are tested against, placed relative to the object's position.
/// </summary>
public class CharacterBounds : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_center = Vector3.zero;

    [SerializeField]
    private Vector3 m_size = Vector3.one;

    // Where the character stands when it is shown in a limited time offer
    [SerializeField]
    private Vector3 m_ltoOffset = Vector3.zero;

    // The offer's own default bounds are used rather than these
    [SerializeField]
    private bool m_useDefaultLTOBounds = false;

    public bool UseDefaultLTOBounds
    {
        get { return m_useDefaultLTOBounds; }
    }

    public Vector3 GetLTOOffset()
    {
        return m_ltoOffset;
    }

    // The bounds in world space
    public Bounds GetBounds()
    {
        Vector3 scale = transform.localScale;
        Vector3 absScale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
        return new Bounds(transform.position + Vector3.Scale(m_center, scale), Vector3.Scale(m_size, absScale));
    }

    public float GetWidth()
    {
        return GetBounds().size.x;
    }
}
