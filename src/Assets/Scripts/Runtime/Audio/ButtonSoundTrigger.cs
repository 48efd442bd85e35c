/*
 * Plays UI sounds through SoundManager when a button is pressed and when it is released. The
 * button comes from the inspector or, failing that, from the same GameObject in Awake. If no
 * button is found, nothing is subscribed and no sounds play. The release sound defaults to
 * UI_Button_Generic.
 */
using UnityEngine;

public class ButtonSoundTrigger : MonoBehaviour
{
    [SerializeField]
    private DKCButton button;

    [SerializeField]
    private SFXAudioKey m_pressSound;
    public SFXAudioKey PressSound { get { return m_pressSound; } set { m_pressSound = value; } }

    [SerializeField]
    private SFXAudioKey m_releaseSound = SFXAudioKey.UI_Button_Generic;
    public SFXAudioKey ReleaseSound { get { return m_releaseSound; } set { m_releaseSound = value; } }

    void Awake()
    {
        if (button == null)
        {
            button = gameObject.GetComponent<DKCButton>();
        }

        // Subscribing in Awake means the handlers stay attached for the object's lifetime; nothing
        // here unsubscribes them.
        if (button != null)
        {
            button.OnButtonPressed += OnButtonPressed;
            button.OnButtonReleased += OnButtonReleased;
        }
    }

    public void OnButtonPressed()
    {
        PlayButtonPressedSound();
    }

    public void OnButtonReleased()
    {
        PlayButtonReleasedSound();
    }

    /// <summary>
    /// Virtual so a subclass can replace or extend the sound played on press and release.
    /// </summary>
    public virtual void PlayButtonPressedSound()
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(m_pressSound, null, null, false);
    }

    public virtual void PlayButtonReleasedSound()
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(m_releaseSound, null, null, false);
    }
}
