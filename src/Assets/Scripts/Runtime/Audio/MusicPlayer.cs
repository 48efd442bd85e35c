using System.Collections;
using UnityEngine;

/// <summary>
/// Plays one music track (the clips of one MusicKey) for the MusicManager, with a fade in, muting, and telling the
/// manager when a clip has ended so that it can choose what follows.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    public enum PlayerState
    {
        Stopped,
        Playing,
        Muted
    }

    [SerializeField]
    private AudioDatabase.AudioClipGroup<MusicKey> m_data = new AudioDatabase.AudioClipGroup<MusicKey>();

    [SerializeField]
    protected AudioSource m_source = null;

    [SerializeField]
    private float m_volume = 1f;

    protected MusicManager m_controller = null;
    protected PlayerState m_currentState = PlayerState.Stopped;

    private bool m_songEnded = false;
    private Coroutine m_fade = null;

    public AudioDatabase.AudioClipGroup<MusicKey> Data
    {
        get { return m_data; }
    }

    public virtual bool IsPlaying
    {
        get { return m_currentState != PlayerState.Stopped; }
    }

    public void Initialise(MusicManager controller)
    {
        m_controller = controller;

        if (m_source == null)
        {
            m_source = GetComponent<AudioSource>();
            if (m_source == null)
            {
                m_source = gameObject.AddComponent<AudioSource>();
            }
        }

        m_source.playOnAwake = false;
        m_source.loop = false;
        m_source.outputAudioMixerGroup = m_data.Mixer;
    }

    /// <summary>Starts a clip of the track, fading in over the given time.</summary>
    public void Play(float fadeSeconds)
    {
        m_currentState = PlayerState.Playing;
        if (m_source == null)
        {
            return;
        }

        StopFade();
        m_source.volume = fadeSeconds > 0f ? 0f : m_volume;
        PlayClip();

        if (fadeSeconds > 0f && isActiveAndEnabled)
        {
            m_fade = StartCoroutine(FadeIn(fadeSeconds));
        }
        else
        {
            m_source.volume = m_volume;
        }
    }

    public void Stop()
    {
        m_currentState = PlayerState.Stopped;
        StopFade();
        if (m_source != null)
        {
            m_source.Stop();
        }
    }

    /// <summary>Keeps the track going without sound.</summary>
    public void Mute()
    {
        if (m_currentState != PlayerState.Playing)
        {
            return;
        }

        m_currentState = PlayerState.Muted;
        StopFade();
        if (m_source != null)
        {
            m_source.volume = 0f;
        }
    }

    public void UnMute()
    {
        if (m_currentState != PlayerState.Muted)
        {
            return;
        }

        m_currentState = PlayerState.Playing;
        if (m_source != null)
        {
            m_source.volume = m_volume;
        }
    }

    /// <summary>The clip playing has ended: the manager decides what comes next.</summary>
    protected virtual void SongFinished()
    {
        if (m_controller != null)
        {
            m_controller.OnSongFinished(this);
        }
        else
        {
            Stop();
        }
    }

    private void Update()
    {
        if (m_source == null || m_songEnded || m_currentState == PlayerState.Stopped)
        {
            return;
        }

        AudioClip clip = m_source.clip;
        if (clip != null && clip.length > 0f && !m_source.isPlaying)
        {
            m_songEnded = true;
            SongFinished();
        }
    }

    private void PlayClip()
    {
        m_songEnded = false;
        AudioClip clip = PickClip();
        if (clip != null)
        {
            m_source.clip = clip;
        }
        m_source.Play();
    }

    // A clip of the track, by the clips' weights
    private AudioClip PickClip()
    {
        if (m_data.ClipList == null || m_data.ClipList.Count == 0)
        {
            return null;
        }

        int total = 0;
        for (int i = 0; i < m_data.ClipList.Count; i++)
        {
            total += Mathf.Max(0, m_data.ClipList[i].Weight);
        }

        int pick = total > 0 ? Random.Range(0, total) : 0;
        for (int i = 0; i < m_data.ClipList.Count; i++)
        {
            pick -= Mathf.Max(0, m_data.ClipList[i].Weight);
            if (pick < 0)
            {
                return m_data.ClipList[i].Clip;
            }
        }
        return m_data.ClipList[0].Clip;
    }

    private IEnumerator FadeIn(float seconds)
    {
        float elapsed = 0f;
        while (elapsed < seconds)
        {
            elapsed += Time.unscaledDeltaTime;
            if (m_currentState == PlayerState.Playing)
            {
                m_source.volume = Mathf.Lerp(0f, m_volume, elapsed / seconds);
            }
            yield return null;
        }

        if (m_currentState == PlayerState.Playing)
        {
            m_source.volume = m_volume;
        }
        m_fade = null;
    }

    private void StopFade()
    {
        if (m_fade != null)
        {
            StopCoroutine(m_fade);
            m_fade = null;
        }
    }
}
