/*
 * A single persistent popup shown when a request fails. It records through RetryConfirmed whether
 * the player asked to retry, and disables the retry button once pressed.
 */
using UnityEngine;
using MelriLor;

public class RequestFailedPopup : MonoBehaviour
{
    [SerializeField]
    private DKCButton m_retryButton = null;
    [SerializeField]
    private GameObject m_canvas = null;

    static private RequestFailedPopup s_instance = null;
    static public RequestFailedPopup Instance
    {
        get { return s_instance; }
    }

    public bool RetryConfirmed { get; set; }

    public void Awake()
    {
        // A second instance only logs an error; it still replaces the stored instance.
        if (s_instance != null)
        {
            DKCLog.Error("A second instance of RequestFailedPopup was created.");
        }
        s_instance = this;
        // Keeps the popup alive across scene loads.
        DontDestroyOnLoad(this);

        // Starts hidden without sound.
        Hide(false);
    }

    public void OnDestroy()
    {
        s_instance = null;
    }

    public void Init()
    {
        RetryConfirmed = false;
        m_retryButton.SetState(DKCButton.ButtonStates.Normal);
    }

    public bool IsVisible()
    {
        return m_canvas.activeInHierarchy;
    }

    public void Show()
    {
        // The flag and the button are reset only when the popup is not already showing, so a retry
        // confirmed while visible survives a second Show.
        if (!m_canvas.activeInHierarchy)
        {
            Init();
        }
        SoundManager sfxMgr = ManagerCollection.Get<SoundManager>();
        sfxMgr.PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
        m_canvas.SetActive(true);
    }

    public void Hide(bool playSound = true)
    {
        if (playSound)
        {
            SoundManager sfxMgr = ManagerCollection.Get<SoundManager>();
            sfxMgr.PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
        }

        m_canvas.SetActive(false);
    }

    /// <summary>
    /// Does not hide the popup; it only sets the flag and disables the button.
    /// </summary>
    public void RetryClicked()
    {
        RetryConfirmed = true;
        m_retryButton.SetState(DKCButton.ButtonStates.Disabled);
    }

    public void BackClicked()
    {
        RetryConfirmed = false;
        Hide();
    }
}
