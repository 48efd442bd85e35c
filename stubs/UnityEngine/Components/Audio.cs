// Stand-in for Unity's UnityEngine.AudioSource, AudioClip, AudioListener and UnityEngine.Audio mixers: keep their state, nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public enum AudioSourceCurveType
    {
        CustomRolloff,
        SpatialBlend,
        ReverbZoneMix,
        Spread
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;

        [SerializeField]
        private Audio.AudioMixerGroup m_OutputAudioMixerGroup;

        [SerializeField]
        private float m_Volume = 1f;

        [SerializeField]
        private float m_Pitch = 1f;

        [SerializeField]
        private bool m_Loop;

        [SerializeField]
        private bool m_Mute;

        [SerializeField]
        private bool m_PlayOnAwake = true;

        [SerializeField]
        private float m_DopplerLevel = 1f;

        [SerializeField]
        private AudioRolloffMode m_RolloffMode;

        [SerializeField]
        private float m_MinDistance = 1f;

        [SerializeField]
        private float m_MaxDistance = 500f;

        [SerializeField]
        private float m_ReverbZoneMix = 1f;

        [SerializeField]
        private float m_SpatialBlend;

        [SerializeField]
        private float m_Spread;

        private readonly Dictionary<AudioSourceCurveType, AnimationCurve> m_Curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
        private bool m_Playing;
        private float m_StartTime;
        private float m_Time;
        private float m_OneShotEnd;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public Audio.AudioMixerGroup outputAudioMixerGroup
        {
            get { return m_OutputAudioMixerGroup; }
            set { m_OutputAudioMixerGroup = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public float dopplerLevel
        {
            get { return m_DopplerLevel; }
            set { m_DopplerLevel = value; }
        }

        public AudioRolloffMode rolloffMode
        {
            get { return m_RolloffMode; }
            set { m_RolloffMode = value; }
        }

        public float minDistance
        {
            get { return m_MinDistance; }
            set { m_MinDistance = value; }
        }

        public float maxDistance
        {
            get { return m_MaxDistance; }
            set { m_MaxDistance = value; }
        }

        public float reverbZoneMix
        {
            get { return m_ReverbZoneMix; }
            set { m_ReverbZoneMix = value; }
        }

        public float spatialBlend
        {
            get { return m_SpatialBlend; }
            set { m_SpatialBlend = Mathf.Clamp01(value); }
        }

        public float spread
        {
            get { return m_Spread; }
            set { m_Spread = value; }
        }

        private float ClipLength => m_Clip != null ? m_Clip.length : 0f;

        private float Elapsed => Time.time - m_StartTime;

        public bool isPlaying
        {
            get
            {
                bool main = m_Playing && m_Clip != null && (m_Loop || Elapsed < ClipLength);
                return main || Time.time < m_OneShotEnd;
            }
        }

        public float time
        {
            get
            {
                if (!m_Playing)
                {
                    return m_Time;
                }
                float length = ClipLength;
                if (length <= 0f)
                {
                    return 0f;
                }
                return m_Loop ? Elapsed % length : Mathf.Min(Elapsed, length);
            }
            set
            {
                if (m_Playing)
                {
                    m_StartTime = Time.time - Mathf.Max(0f, value);
                }
                else
                {
                    m_Time = Mathf.Max(0f, value);
                }
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            m_StartTime = Time.time - (m_Playing ? 0f : m_Time);
            m_Time = 0f;
            m_Playing = true;
            Played(m_Clip);
        }

        // What is heard, as the log tells it
        private void Played(AudioClip clip)
        {
            if (clip != null)
            {
                Debug.Log("AudioSource | " + name + " plays " + clip.name + (m_Mute ? " (muted)" : string.Empty));
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && isActiveAndEnabled)
            {
                Played(clip);
                m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length);
            }
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
            m_OneShotEnd = 0f;
        }

        public AnimationCurve GetCustomCurve(AudioSourceCurveType type)
        {
            if (!m_Curves.TryGetValue(type, out AnimationCurve curve))
            {
                curve = new AnimationCurve();
                m_Curves[type] = curve;
            }
            return curve;
        }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve)
        {
            m_Curves[type] = curve;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_Floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Floats.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
