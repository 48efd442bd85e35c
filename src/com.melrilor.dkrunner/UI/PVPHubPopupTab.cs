/// <summary>
/// Abstract base for hub tabs, which subclasses fill through Initialize and Populate. Show, Hide
/// and IsVisible all act on one content container, and IsVisible is also false when a parent is
/// inactive.
/// </summary>
public abstract class PVPHubPopupTab : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private UnityEngine.Transform m_contentContainer = null;

    public abstract void Populate();

    public abstract void Initialize();

    public bool IsVisible
    {
        get { return m_contentContainer.gameObject.activeInHierarchy; }
    }

    public void Show()
    {
        ToggleVisiblity(true);
    }

    public void Hide()
    {
        ToggleVisiblity(false);
    }

    public void ToggleVisiblity(bool visible)
    {
        m_contentContainer.SetVisible(visible);
    }
}
