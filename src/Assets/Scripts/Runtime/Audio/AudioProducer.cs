/*
 * Plays sounds through a pool of AudioSources that it grows on demand on a container object, each
 * one configured from a template. The SFX-key and clip overloads pick a source and hand it to
 * SoundManager, which chooses the clip and plays it. The positional overloads borrow a 3D source
 * from SoundManager instead, apply the template settings to it, and play only when the environment
 * matches the current one. Muting works through volume: sources get either 0 or the template's
 * volume, both when muting is toggled and when a source is configured later. SoundsEnabled gates
 * every play call, and disabling the component stops all pooled sounds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioProducer : MonoBehaviour
{
    [SerializeField]
    private AudioSource m_audioSourceTemplate;
    [SerializeField]
    private GameObject m_audioSourceContainer;
    /// <summary>
    /// Read from the template in Awake; it stays 0 when there is no template.
    /// </summary>
    private float m_defaultVolume;
    /// <summary>
    /// Also applied in CopyAudioSource, so sources configured after a mute come out silent too.
    /// </summary>
    private bool m_muted;
    [SerializeField]
    private bool m_soundEnabled = true;

    /// <summary>
    /// Sources are never removed; idle ones are reused, so the pool grows to the highest number of
    /// sounds that ever played at once.
    /// </summary>
    private List<AudioSource> m_audioSourcePool = new List<AudioSource>();

    public bool SoundsEnabled { get { return m_soundEnabled; } set { m_soundEnabled = value; } }

    private void Awake()
    {
        if (m_audioSourceTemplate != null)
        {
            m_defaultVolume = m_audioSourceTemplate.volume;
        }
    }

    void OnDisable()
    {
        // Stops pooled sources only; 3D sources borrowed from SoundManager are not tracked here.
        StopAllSounds();
    }

    public void StopAllSounds()
    {
        for (int i = 0; i < m_audioSourcePool.Count; ++i)
        {
            if (m_audioSourcePool[i].isPlaying)
            {
                m_audioSourcePool[i].Stop();
            }
        }
    }

    /// <summary>
    /// A source counts as running only while it is playing and its time is below its clip's length.
    /// An empty pool reports true.
    /// </summary>
    public bool AllSoundsFinished()
    {
        for (int i = 0; i < m_audioSourcePool.Count; ++i)
        {
            if (m_audioSourcePool[i].isPlaying && m_audioSourcePool[i].time < m_audioSourcePool[i].clip.length)
            {
                return false;
            }
        }

        return true;
    }

    public void PlaySound(SFXAudioKey audio)
    {
        PlaySound(audio, null);
    }
    /// <summary>
    /// A source passed in is used as is and its own loop flag decides looping. Otherwise a pooled
    /// source is used, whose loop flag was copied from the template.
    /// </summary>
    public void PlaySound(SFXAudioKey audio, AudioSource audioSource)
    {
        if (m_soundEnabled == false)
        {
            return;
        }

        AudioSource source = audioSource;
        if (source == null)
        {
            source = GetAudioSource();
        }
        ManagerCollection.Get<SoundManager>().PlaySoundType(audio, source, null, false, source.loop);
    }

    /// <summary>
    /// Always uses a pooled source and forwards the explicit loop and alwaysPlay flags instead of
    /// reading the source's loop setting.
    /// </summary>
    public void PlaySound(SFXAudioKey audio, bool loopAudio, bool alwaysPlay = false)
    {
        if (m_soundEnabled == false)
        {
            return;
        }

        AudioSource source = GetAudioSource();
        ManagerCollection.Get<SoundManager>().PlaySoundType(audio, source, null, false, loopAudio, alwaysPlay);
    }

    public void PlaySoundAtPoint(SFXAudioKey audio, Vector3 position, int environmentIndex)
    {
        // Skipped when the sound belongs to another environment; for example, index 2 while the
        // current index is 1 plays nothing.
        if (m_soundEnabled == false || environmentIndex != EnvironmentManager.CurrentEnvironmentIndex)
        {
            return;
        }

        SoundManager.PlaySoundAtPoint soundHolder = ManagerCollection.Get<SoundManager>().Get3DAudioSource();

        // The shared 3D source is reconfigured on every call, so it picks up this producer's
        // template settings and mute volume.
        CopyAudioSource(m_audioSourceTemplate, soundHolder.Source);

        soundHolder.WorldObject.transform.position = position;

        ManagerCollection.Get<SoundManager>().Play3DSoundType(audio, soundHolder.Source, false, soundHolder.Source.loop);
    }

    /// <summary>
    /// Same as the overload above, but uses the character's environment and lets
    /// CollectionSoundManager choose the clip.
    /// </summary>
    public void PlaySoundAtPoint(CollectionAudioKey key, Character character, Vector3 position)
    {
        if (m_soundEnabled == false || character.EnvironmentIndex != EnvironmentManager.CurrentEnvironmentIndex)
        {
            return;
        }

        SoundManager.PlaySoundAtPoint soundHolder = ManagerCollection.Get<SoundManager>().Get3DAudioSource();

        CopyAudioSource(m_audioSourceTemplate, soundHolder.Source);

        soundHolder.WorldObject.transform.position = position;

        ManagerCollection.Get<CollectionSoundManager>().Play3DSoundType(key, character, soundHolder.Source, false, soundHolder.Source.loop);
    }

    public AudioSource PlaySound(AudioClip audio)
    {
        return PlaySound(audio, null, null);
    }
    /// <summary>
    /// Returns whatever SoundManager returns, or null when sounds are disabled.
    /// </summary>
    public AudioSource PlaySound(AudioClip audio, AudioMixerGroup mixer, AudioSource audioSource)
    {
        if (m_soundEnabled == false)
        {
            return null;
        }

        AudioSource source = audioSource;
        if (source == null)
        {
            source = GetAudioSource();
        }
        return ManagerCollection.Get<SoundManager>().PlaySound(audio, mixer, source, false, source.loop);
    }

    public void PlaySound(AudioClip audio, AudioMixerGroup mixer, bool loopAudio, bool alwaysPlay = false)
    {
        if (m_soundEnabled == false)
        {
            return;
        }

        AudioSource source = GetAudioSource();
        ManagerCollection.Get<SoundManager>().PlaySound(audio, mixer, source, false, loopAudio, alwaysPlay);
    }

    /// <summary>
    /// Scans in creation order, so the oldest idle source is reused first.
    /// </summary>
    private AudioSource GetAudioSource()
    {
        for (int i = 0; i < m_audioSourcePool.Count; ++i)
        {
            if (m_audioSourcePool[i].isPlaying == false)
            {
                return m_audioSourcePool[i];
            }
        }

        // No free sound sources, create a new one
        AudioSource newSource = m_audioSourceContainer.AddComponent<AudioSource>();
        CopyAudioSource(m_audioSourceTemplate, newSource);
        m_audioSourcePool.Add(newSource);
        return newSource;
    }

    private void CopyAudioSource(AudioSource template, AudioSource target)
    {
        target.playOnAwake = template.playOnAwake;
        target.outputAudioMixerGroup = template.outputAudioMixerGroup;
        // Volume comes from the mute state, not from the template, so a muted producer creates
        // silent sources.
        target.volume = m_muted ? 0.0f : m_defaultVolume;
        target.dopplerLevel = template.dopplerLevel;
        target.rolloffMode = template.rolloffMode;
        target.minDistance = template.minDistance;
        target.maxDistance = template.maxDistance;
        target.reverbZoneMix = template.reverbZoneMix;
        target.SetCustomCurve(AudioSourceCurveType.CustomRolloff, template.GetCustomCurve(AudioSourceCurveType.CustomRolloff));
        target.spread = template.spread;
        target.spatialBlend = template.spatialBlend;
        target.loop = template.loop;
    }

    public void Mute()
    {
        ToggleMute(true);
    }

    public void UnMute()
    {
        ToggleMute(false);
    }

    /// <summary>
    /// Only pooled sources are updated now; 3D sources borrowed earlier keep whatever volume they
    /// had.
    /// </summary>
    public void ToggleMute(bool muted)
    {
        m_muted = muted;
        for (int i = 0; i < m_audioSourcePool.Count; ++i)
        {
            if (muted)
            {
                m_audioSourcePool[i].volume = 0.0f;
            }
            else
            {
                m_audioSourcePool[i].volume = m_defaultVolume;
            }
        }
    }
}
