/*
 * Asset that groups audio clips under SFX keys, each group with its own mixer. Every ClipPair
 * carries a selection weight and a per-session play count, exposed through IWeighted. Find returns
 * the first group with the requested key, or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "AudioDatabase", menuName = "DKC/Database/AudioDatabase")]
public class AudioDatabase : ScriptableObject
{
    [Serializable]
    public class ClipPair : IWeighted
    {
        public AudioClip Clip;
        /// <summary>
        /// Not serialized, so it starts at zero each session. CollectionSoundManager.GetRandomSound
        /// increments it and resets the whole group once it passes the threshold.
        /// </summary>
        [NonSerialized]
        public ushort PlayCount;
        public int Weight = 10;

        public ClipPair() { }
        /// <summary>
        /// Copies the clip and weight but not PlayCount, so the copy starts with no plays.
        /// </summary>
        public ClipPair(ClipPair pair)
        {
            Clip = pair.Clip;
            Weight = pair.Weight;
        }

        public int ItemWeight()
        {
            return Weight;
        }
        public ushort ItemPlayCount()
        {
            return PlayCount;
        }
    }
    [Serializable]
    public class AudioClipGroup<T>
    {
        /// <summary>
        /// Static in a generic class, so each key type has its own value; CollectionSoundManager
        /// reads the SFXAudioKey one even for collection groups.
        /// </summary>
        [NonSerialized]
        public static ushort PlayCountThreashold = 1000;
        public T Key;
        public List<ClipPair> ClipList;
        public AudioMixerGroup Mixer;
    }
    [Serializable]
    public class SFXClipGroup : AudioClipGroup<SFXAudioKey>
    {
    }

    [SerializeField]
    private List<SFXClipGroup> m_audioClips;

    public List<SFXClipGroup> AudioClips { get { return m_audioClips; } }

    /// <summary>
    /// Linear search, so if two groups share a key the later one is never found.
    /// </summary>
    public SFXClipGroup Find(SFXAudioKey key)
    {
        for (int i = 0; i < m_audioClips.Count; ++i)
        {
            if (key == m_audioClips[i].Key)
            {
                return m_audioClips[i];
            }
        }

        return null;
    }
}
