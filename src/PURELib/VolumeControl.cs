/*
 * Wraps one AudioMixer exposed parameter, named exactly after the Channel value, in decibels. The
 * parameter's value at construction becomes the maximum, and percentages map linearly from -80 dB
 * at 0 to that maximum at 1. Muting writes -80 dB to the mixer but keeps the stored volume, so
 * unmuting restores it. Volume and mute state persist in PlayerPrefs under keys built from the
 * channel name.
 */
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Wrap around the unity provided audio mixer to provide a more intuitive interface
/// </summary>
public class VolumeControl
{
    public enum Channel
    {
        Master,        
        Music,
        SFX,
        DungeonMaster,
        MAX
    }
    /// <summary>
    /// -80 dB is the AudioMixer's lowest level and is treated as silence.
    /// </summary>
    private const float ZERO_VOLUME = -80.0f;

    private Channel m_channel;
    private AudioMixer m_mixer;
    private float m_defaultVolume;
    private float m_volume;
    private string m_key;
    private bool m_isMute;

    /// <summary>
    /// Starts with an empty delegate, so OnMuteChanged can be invoked without a null check.
    /// </summary>
    public event System.Action<bool> OnMuteChanged = delegate (bool ignore) { };

    public VolumeControl(Channel channel, AudioMixer mixer)
    {
        m_channel = channel;
        m_mixer = mixer;
        m_key = m_channel.ToString();
        // Snapshot of the mixer's current level; it becomes both MaxVolume and the 100% point for
        // conversions.
        m_mixer.GetFloat(m_key, out m_defaultVolume);
        m_volume = m_defaultVolume;
        m_isMute = false;
    }

    //get methods

    public Channel VolumeChannel
    {
        get { return m_channel; }
    }

    public float MaxVolume
    {
        get { return m_defaultVolume; }
    }

    public float Volume
    {
        get { return m_volume; }
    }

    //set methods

    public void SetVolumePercent(float percentage)
    {
        SetVolume(PercentToDecibels(percentage));
    }

    private void SetVolume(float value)
    {
        m_volume = value;
        // While muted, the new volume is stored but the mixer stays at -80 dB until Mute(false).
        m_mixer.SetFloat(m_key, m_isMute ? ZERO_VOLUME : m_volume);
    }

    //get methods

    public float GetVolumePercent()
    {
        return DecibelsToPercent(m_volume);
    }

    public void ResetVolume()
    {
        SetVolume(m_defaultVolume);
    }

    public void Mute(bool isMute)
    {
        bool isStateChanging = m_isMute != isMute;
        m_isMute = isMute;
        m_mixer.SetFloat(m_key, m_isMute ? ZERO_VOLUME : m_volume);
        // The mixer is written on every call, but the event fires only on an actual change.
        if (isStateChanging)
        {
            OnMuteChanged(isMute);
        }
    }

    public bool GetMute()
    {
        return m_isMute;
    }

    private float DecibelsToPercent(float decibels)
    {
        // Example: with a maximum of 0 dB, -20 dB gives (-20 + 80) / 80 = 0.75.
        return (decibels - ZERO_VOLUME) / (m_defaultVolume - ZERO_VOLUME);
    }
    
    private float PercentToDecibels(float percent)
    {
        // Example: with a maximum of 0 dB, 0.5 gives -80 + 0.5 * 80 = -40 dB.
        return (ZERO_VOLUME) + percent * (m_defaultVolume - ZERO_VOLUME);
    }

    public void SaveProfile()
    {
        PlayerPrefs.SetFloat(m_key + "_volume", m_volume);
        PlayerPrefs.SetInt(m_key + "_mute", m_isMute ? 1 : 0);
    }

    public void LoadProfile()
    {
        // Missing keys fall back to the mixer's starting volume and the current mute flag. Mute
        // runs last, so the mixer ends at the loaded mute state.
        SetVolume(PlayerPrefs.GetFloat(m_key + "_volume", m_defaultVolume));
        Mute(PlayerPrefs.GetInt(m_key + "_mute", m_isMute ? 1 : 0) > 0);
    }

    public void PostLoadProfile()
    {
    }
}
