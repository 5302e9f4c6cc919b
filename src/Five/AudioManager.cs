using UnityEngine;

namespace Five
{
    /// <summary>
    /// Plays sound effects and the background music through two AudioSources it adds to itself.
    /// A muted channel plays nothing (the music keeps its place silently, as a muted AudioSource
    /// does); the mute state is not saved here.
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        private AudioSource music;
        private AudioSource sfx;

        protected override void Awake()
        {
            base.Awake();
            if (Instance != this) { return; }

            music = gameObject.AddComponent<AudioSource>();
            music.loop = true;
            sfx = gameObject.AddComponent<AudioSource>();
        }

        public void Play(AudioClip clip)
        {
            Play(clip, 1f);
        }

        public void Play(AudioClip clip, float pitch)
        {
            if (sfx.mute || clip == null) { return; }

            sfx.pitch = pitch;
            sfx.PlayOneShot(clip);
        }

        public void PlayMusic(AudioClip clip)
        {
            music.clip = clip;
            music.Play();
        }

        public void StopMusic()
        {
            music.Stop();
        }

        public void MuteMusic()
        {
            music.mute = true;
        }

        public void UnmuteMusic()
        {
            music.mute = false;
        }

        public void MuteSFX()
        {
            sfx.mute = true;
        }

        public void UnmuteSFX()
        {
            sfx.mute = false;
        }
    }
}
