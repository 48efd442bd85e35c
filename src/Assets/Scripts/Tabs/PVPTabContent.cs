/*
 * Base for PvP tab panels. Visibility follows the container's active state, and Show and Hide
 * toggle it and fire the focus hooks only when that state actually changes.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor;

public class PVPTabContent : MonoBehaviour {

    //----------------------------------configurable parameters
    [SerializeField] protected Transform        m_contentContainer;

    public bool IsVisible
    {
        get
        {
            // Uses activeInHierarchy, so an inactive parent also makes the tab count as not
            // visible.
            return m_contentContainer.gameObject.activeInHierarchy;
        }
    }

    public virtual void Populate()
    {
    }

    public virtual void Initialise()
    {
    }

    /// <summary>
    /// A tab destroyed while visible still gets its unfocus hook.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (IsVisible)
        {
            OnUnFocusingTab();
        }
    }
    
    public virtual void OnFocusingTab()
    {
        
    }

    public virtual void OnUnFocusingTab()
    {
        
    }

    public void Show()
    {
        if (!IsVisible)
        {
            ToggleVisiblity(true);

            OnFocusingTab();
        }
    }
    
    public void Hide()
    {
        if (IsVisible)
        {
            ToggleVisiblity(false);

            OnUnFocusingTab();
        }
    }
    
    public void ToggleVisiblity(bool visible)
    {
        m_contentContainer.SetVisible(visible);
    }

    public virtual void RefreshTabContent() { }
}
