/*
 * Binds a volume slider, mute toggle and mute icon to one audio channel's VolumeControl, fetched
 * from the AudioManager in Awake; the slider and toggle callbacks write straight to that channel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioSlider : MonoBehaviour
{
    [SerializeField]
    private Slider m_volumeSlider;

    [SerializeField]
    private Toggle m_muteToggle;

    [SerializeField]
    private GameObject m_muteIcon;

    [SerializeField]
    private VolumeControl.Channel m_audioType;

    private VolumeControl m_volumeControl;

    private void Awake()
    {
        m_volumeControl = ManagerCollection.Get<AudioManager>().GetChannel(m_audioType);

        m_volumeSlider.value = m_volumeControl.GetVolumePercent();
        m_muteToggle.isOn = m_volumeControl.GetMute();
        // A muted channel locks the slider, so volume can't change while muted.
        m_volumeSlider.interactable = !m_muteToggle.isOn;
    }

    public void OnSliderChanged()
    {
        // Volume is clamped to at least 0.001, so a slider dragged to 0 stores 0.001 rather than
        // zero.
        float newValue = Mathf.Max(m_volumeSlider.value, 0.001f);
        if(newValue >= 0.001f)
        {
            m_volumeControl.SetVolumePercent(newValue);
        }
    }

    public void OnAudioMuteToggle()
    {
        m_volumeControl.Mute(m_muteToggle.isOn);
        m_volumeSlider.interactable = !m_muteToggle.isOn;

        m_muteIcon.SetActive(m_muteToggle.isOn);
    }
}
