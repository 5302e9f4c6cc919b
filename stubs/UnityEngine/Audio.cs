// Stand-in for the Unity engine (UnityEngine audio, UnityEngine.Audio): clips, sources and mixers keep their values; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        public float length
        {
            get { return m_Length; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;

        private bool playing;
        private float startTime;
        private float oneShotEnd;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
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

        /// <summary>True from Play until Stop (a non-looping clip also ends once its length has played),
        /// and while a one-shot clip lasts.</summary>
        public bool isPlaying
        {
            get
            {
                if (Time.unscaledTime < oneShotEnd)
                {
                    return true;
                }
                if (!playing || m_Clip == null)
                {
                    return false;
                }
                // Pitch is ignored: a clip plays for its length in unscaled seconds, whereas in
                // Unity pitch changes how fast, and so how long, it plays.
                return m_Loop || Time.unscaledTime - startTime < m_Clip.length;
            }
        }

        public void Play()
        {
            playing = m_Clip != null;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + clip.length);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and gives true, unlike Unity, which returns false for a name the
            // mixer does not expose.
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }
}
