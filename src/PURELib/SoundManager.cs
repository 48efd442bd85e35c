/*
 * Plays 2D, 3D and character poke sounds by reusing pools of AudioSource components, looking clips
 * up by SFXAudioKey in an AudioDatabase. PlaySoundType resolves a key to a weighted random clip
 * and passes it to PlaySound. PlaySound picks a source: the caller's, one already playing the same
 * clip when overriding, an idle pooled one, or a new one. It then sets the clip, loop flag and
 * mixer before playing. Pools only grow, and their sources are reused once they stop playing.
 * Initialise must run first, because CanPlaySounds stays false until AudioManager is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour, IInitialised
{
    [SerializeField]
    private AudioMixerGroup m_defaultMixer;
    [SerializeField]
    private AudioDatabase m_database;
    /// <summary>
    /// Set by Initialise; while it is null, CanPlaySounds is false.
    /// </summary>
    private AudioManager m_audioManager;
    /// <summary>
    /// 2D sources, all added as components on this GameObject; the pool grows whenever no idle
    /// source is found.
    /// </summary>
    private List<AudioSource> m_audioSourcePool = new List<AudioSource>();
    /// <summary>
    /// Sources handed to StopSound(AudioSource). GetAudioSource() skips them when giving out idle
    /// sources, and ClearSounds stops them.
    /// </summary>
    private List<AudioSource> m_fadingSources = new List<AudioSource>();
    /// <summary>
    /// Each entry owns a child GameObject, so its fully spatial source can be moved to a world
    /// position.
    /// </summary>
    private List<PlaySoundAtPoint> m_3dAudioSourcePool = new List<PlaySoundAtPoint>();
    /// <summary>
    /// Separate pool for pokes; entry 0 is preferred, and more entries are added only for
    /// overlapping pokes.
    /// </summary>
    private List<AudioSource> m_characterPokeSources = new List<AudioSource>();
    /// <summary>
    /// Shared list returned by GetAudioSource(group); its contents are replaced on the next call,
    /// so callers must not keep it.
    /// </summary>
    private List<AudioSource> m_listCache = new List<AudioSource>();

    public bool CanPlaySounds
    {
        get
        {
            return (m_audioManager != null && m_audioManager.IsLoaded && !m_audioManager.SoundsMuted);
        }
    }

    public void Initialise()
    {
        m_audioManager = ManagerCollection.Get<AudioManager>();              
    }

    public void Shutdown()
    {
    }

    //Sounds
    public AudioSource PlaySoundType(SFXAudioKey type, AudioSource source = null, AudioMixerGroup mixer = null, bool overridePrevious = false, bool doLoop = false, bool alwaysPlay = false)
    {
        // alwaysPlay skips the loaded and muted check; an Invalid key never plays.
        if (type == SFXAudioKey.Invalid || (!alwaysPlay && !CanPlaySounds))
        {
            return null;
        }

        if (m_audioSourcePool != null || source != null)
        {
            AudioDatabase.SFXClipGroup data = m_database.Find(type);
            if (data != null)
            {
                AudioClip newSound = GetRandomSound(data);
                // An explicit mixer overrides the group's mixer; if both are null, PlaySound falls
                // back to m_defaultMixer.
                AudioMixerGroup m = mixer != null ? mixer : data.Mixer;
                return PlaySound(newSound, m, source, overridePrevious, doLoop, alwaysPlay);
            }
        }

        return null;
    }

    public AudioSource PlaySound(AudioClip sound, AudioMixerGroup mixer, AudioSource audio = null, bool overridePrevious = false, bool doLoop = false, bool alwaysPlay = false) 
    {        
        if (sound == null || (!alwaysPlay && !CanPlaySounds)) 
        {
            return null;
        }
        
        // overridePrevious reuses a pooled source already playing the same clip instead of taking
        // another source; it has no effect when a source is supplied.
        if (audio == null && overridePrevious) 
        {
            audio = FindAudioSource(sound);
        }
        if (audio == null) 
        {
            // The scan does not break, so the last idle source in the pool is the one chosen.
            for (int i = 0; i < m_audioSourcePool.Count; i++) 
            {
                if( !m_audioSourcePool[i].isPlaying )
                {
                    audio = m_audioSourcePool[i];
                }
            }
    
            if (audio == null) 
            {
                // Create a new source
                audio = this.gameObject.AddComponent<AudioSource>();
                m_audioSourcePool.Add(audio);                              
            }
        }

        // Pitch is reset because a source returned earlier may have been changed by its caller.
        audio.pitch = 1;

        audio.clip = sound;
        audio.loop = doLoop;
        audio.outputAudioMixerGroup = (mixer == null) ? m_defaultMixer : mixer; 

        // Looping clips use Play. If the source's object is inactive, playOnAwake instead makes
        // the clip start when the object becomes active.
        if (audio.loop)
        {
            if (audio.gameObject.activeInHierarchy)
            {                
                audio.Play();
            }
            else
            {
                audio.playOnAwake = true;
            }
        }
        else
        {
            // One-shots still set clip above, so FindAudioSource and GetAudioSource(group) can
            // match this source by clip.
            audio.PlayOneShot(audio.clip);       
        }

        return audio;
    }

    private bool CanHearAudioSource(AudioSource audio)
    {
        if (m_audioManager.AudioListener == null)
        {
            return false;
        }
        else if (audio.spatialBlend > 0)
        {
            float d = (audio.transform.position - m_audioManager.AudioListener.transform.position).sqrMagnitude;
            float v = Mathf.Pow(d, -0.602f);
            return v > 0f;
        }

        return true;
    }

    private AudioSource FindAudioSource(AudioClip sound) 
    {
        for (int i = 0; i < m_audioSourcePool.Count; i++) 
        {
            if (m_audioSourcePool[i].isPlaying && m_audioSourcePool[i].clip == sound) 
            {
                return m_audioSourcePool[i];
            }            
        }
        return null;
    }

    private AudioSource GetAudioSource() 
    {       
        for (int i = 0; i < m_audioSourcePool.Count; i++) 
        {
            if (!m_audioSourcePool[i].isPlaying && !m_fadingSources.Contains(m_audioSourcePool[i])) 
            {
                return m_audioSourcePool[i];
            }            
        }

        // Create a new source                                                                         
        AudioSource source = CreateNewAudioSource();
        m_audioSourcePool.Add(source);
        return source;
    }

    private AudioSource CreateNewAudioSource()
    {
        AudioSource source = this.gameObject.AddComponent<AudioSource>();
        // playOnAwake is off so pooled sources stay silent when enabled.
        source.playOnAwake = false;
        source.outputAudioMixerGroup = m_defaultMixer;
        return source;
    }

    //3D Sounds
    public AudioSource Play3DSoundType(SFXAudioKey type, AudioSource source, bool overridePrevious = false, bool doLoop = false)
    {
        // This overload returns the caller's source unchanged for an Invalid key, where the
        // position overload returns null.
        if( type == SFXAudioKey.Invalid )
        {
            return source;
        }
                      
        //play the sound        
        if( source == null )
        {
            // A pooled 3D source keeps whatever position its object had last.
            source = Get3DAudioSource().Source;
        }

        if( source != null )
        {
            AudioDatabase.SFXClipGroup data = m_database.Find(type);

            if (data != null)
            {
                AudioClip newSound = GetRandomSound(data);
                return PlaySound(newSound, data.Mixer, source, overridePrevious, doLoop);
            }
        }          

        return null;
    }

    public AudioSource Play3DSoundType(SFXAudioKey type, Vector3 worldPositon, bool overridePrevious = false, bool doLoop = false) 
    {
        if (type == SFXAudioKey.Invalid) 
        {
            return null;
        }

        AudioDatabase.SFXClipGroup data = m_database.Find(type);
        if (data == null) 
        {
            return null;
        }
                
        PlaySoundAtPoint playSound = Get3DAudioSource();
        // The pooled object is moved before playing so the sound starts at the requested point.
        playSound.WorldObject.transform.position = worldPositon;
        AudioClip newSound = GetRandomSound(data);

        return PlaySound(newSound, data.Mixer, playSound.Source, overridePrevious, doLoop);
    }

    public PlaySoundAtPoint Get3DAudioSource() 
    {
        for (int i = 0; i < m_3dAudioSourcePool.Count; i++ )
        {
            if (!m_3dAudioSourcePool[i].Source.isPlaying)
            {
                return m_3dAudioSourcePool[i];
            }
     
        }
      
        //create new
        GameObject worldSoundObj = new GameObject("3DSound");
        worldSoundObj.transform.parent = this.transform;

        AudioSource source = worldSoundObj.AddComponent<AudioSource>();

        source.outputAudioMixerGroup = m_defaultMixer;
        // Linear falloff to silence at 600 units, fully 3D, with no Doppler pitch shift.
        source.rolloffMode = AudioRolloffMode.Linear;
        source.maxDistance = 600.0f;
        source.spatialBlend = 1;
        source.dopplerLevel = 0.0f;
        source.playOnAwake = false;
        PlaySoundAtPoint result = new PlaySoundAtPoint();
        result.Source = source;
        result.WorldObject = worldSoundObj;

        m_3dAudioSourcePool.Add(result);

        return result;
    }

    /// <summary>
    /// Only pooled 2D sources are searched; 3D and poke sources are not stopped. With fadeTime 0,
    /// each match is stopped immediately.
    /// </summary>
    public void StopSound(SFXAudioKey value, float fadeTime = 0)
    {  
        AudioDatabase.SFXClipGroup group = m_database.Find(value);
        List<AudioSource> sources = GetAudioSource(group);
        for (int i = 0; i < sources.Count; ++i)
        {
            if (fadeTime == 0)
            {
                sources[i].Stop();
            }
            else
            {
                StopSound(sources[i]);
            }
        }        
    }

    public void StopSound(AudioSource audioSource)
    {
        m_fadingSources.Add(audioSource);
    }

    public void ClearSounds()
    {
        if (m_fadingSources != null)
        {
            for (int i = 0; i < m_fadingSources.Count; ++i)
            {
                m_fadingSources[i].Stop();            
            }
        }

        if (m_audioSourcePool != null)
        {
            for (int i = 0; i < m_audioSourcePool.Count; ++i)
            {
                m_audioSourcePool[i].Stop();
            }
        }
    }
    
    public AudioClip GetRandomSound(AudioDatabase.SFXClipGroup group)
    {
        // The chosen clip's PlayCount rises by one; once it passes the threshold, every clip's
        // count in the group is reset to 0.
        AudioDatabase.ClipPair p = WeightUtil.GetRandom(group.ClipList);        
        if (p == null)
        {
            return null;
        }

        p.PlayCount++;

        if (p.PlayCount > AudioDatabase.AudioClipGroup<SFXAudioKey>.PlayCountThreashold)
        {
            for (int i = group.ClipList.Count - 1; i >= 0; --i)
            {
                group.ClipList[i].PlayCount = 0;
            }
        }

        return p.Clip;
    }
    
    //Sound pokes
    public AudioSource PlayPokeSound(SFXAudioKey key, AudioMixerGroup mixerGroup = null, bool canPlayMultiple = false)
    {
        AudioSource audio = GetCharacterPokeAudioSource(canPlayMultiple);

        // A poke is skipped, returning null, when the chosen source is busy; this happens when
        // canPlayMultiple is false and source 0 is still playing.
        if (audio != null && !audio.isPlaying)
        {            
            // alwaysPlay is false, so pokes respect the mute and loaded check.
            return PlaySoundType(key, audio, mixerGroup, false, false, false);
        }
        
        return null;
    }

    public AudioSource PlayPokeSound(AudioClip sound, AudioMixerGroup mixerGroup = null, bool canPlayMultiple = false)
    {
        AudioSource audio = GetCharacterPokeAudioSource(canPlayMultiple);

        if (audio != null && !audio.isPlaying)
        {
            return PlaySound(sound, mixerGroup, audio, false, false, false);
        }

        return null;
    }

    public List<AudioSource> GetAudioSource(AudioDatabase.SFXClipGroup group)
    {
        m_listCache.Clear();

        // A source is included when it is playing and its clip is any clip of the group.
        for (int i = 0; i < m_audioSourcePool.Count; ++i)
        {            
            for (int j = 0; j < group.ClipList.Count; ++j)
            {
                AudioClip clip = group.ClipList[j].Clip;
                if (m_audioSourcePool[i].clip == clip && m_audioSourcePool[i].isPlaying)
                {
                    m_listCache.Add(m_audioSourcePool[i]);
                }
            }
        }

        return m_listCache;
    }

    public void StopAllPokeSounds()
    {
        for (int i = 0; i < m_characterPokeSources.Count; i++)
        {
            m_characterPokeSources[i].Stop();
        }
    }

    private AudioSource GetCharacterPokeAudioSource(bool canPlayMultiple)
    {
        AudioSource audioSource = null;

        // The first call creates poke source 0.
        if (m_characterPokeSources.Count == 0)
        {
            audioSource = CreateNewAudioSource();
            m_characterPokeSources.Add(audioSource);
        }
        else
        {
            audioSource = m_characterPokeSources[0];
        }
        
        // With canPlayMultiple, a busy source 0 is replaced by the first idle later entry, or by a
        // new source when all are busy. Without it, source 0 is returned even if busy.
        if (audioSource.isPlaying && canPlayMultiple)
        {
            for (int i = 1; i < m_characterPokeSources.Count; i++)
            {
                if (!m_characterPokeSources[i].isPlaying)
                {
                    audioSource = m_characterPokeSources[i];
                    break;
                }
            }

            if (audioSource.isPlaying)
            {
                audioSource = CreateNewAudioSource();
                m_characterPokeSources.Add(audioSource);
            }
        }

        return audioSource;
    }

    public struct PlaySoundAtPoint
    {
        public GameObject WorldObject;
        public AudioSource Source;
    }
}
