// Stand-in for the native web view plugin: keeps the page and shown state, logs them, and draws nothing.
using System;

public class WebView
{
    private readonly string m_closeButtonStyle;
    private Uri m_url;
    private bool m_closed = true;

    public event Action<bool> WebViewLoaded;

    public WebView(string closeButtonStyle)
    {
        m_closeButtonStyle = closeButtonStyle;
    }

    public bool Closed
    {
        get { return m_closed; }
    }

    public void Load(Uri url)
    {
        m_url = url;
        UnityEngine.Debug.Log("[WebView] Load " + url);
        if (WebViewLoaded != null)
        {
            WebViewLoaded(true);
        }
    }

    public void Show()
    {
        m_closed = false;
        UnityEngine.Debug.Log("[WebView] Show " + m_url);
    }

    public void Hide()
    {
        m_closed = true;
        UnityEngine.Debug.Log("[WebView] Hide " + m_url);
    }
}
