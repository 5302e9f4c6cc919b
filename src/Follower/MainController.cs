/*
 * Scene singleton for background music and button feedback. On start it resets the music filter,
 * plays the track and, once the fade-in finishes, loads the Menu scene additively unless the Game
 * scene is already loaded. Dim and restore move the mixer's exposed Lowpass parameter between two
 * values, instantly or over a quarter second.
 */
using DG.Tweening;
using Five;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;


namespace Follower
{
    public class MainController : SceneSingleton<MainController>
    {

        [Header("MUSICS")]
        [SerializeField] private AudioClip bgm;
        [SerializeField] private AudioMixer mixer;

        [Header("SFX")]
        [SerializeField] private AudioClip audioClipButtonClicked;
        private string lowPassEffect = "Lowpass";
        private float originalLowPassValue = 22000;
        /// <summary>
        /// A lower cutoff muffles the music; 22000 sits near the top of human hearing, so the
        /// original value leaves it effectively unfiltered.
        /// </summary>
        private float dimmedLowPassValue = 1000;

        public void OnButtonExClicked(Transform transform)
        {

            AudioManager.Instance.Play(audioClipButtonClicked);
            // Finishing any running tween first keeps fast clicks from stacking punches;
            // SetUpdate(true) runs the 0.2 s shrink-and-back on unscaled time, so it still plays
            // while the game is paused.
            transform.DOComplete();
            transform.DOPunchScale(-transform.localScale * 0.15f, 0.2f, 1, 1).SetUpdate(true);
        }
        
        // Start is called before the first frame update
        void Start()
        {
            OriginalBackgroundMusic(true);
            PlayBackgroundMusic();
            FadeController.Show(() =>
            {
                if (!SceneManager.GetSceneByName("Game").isLoaded)
                {
                    SceneManager.LoadScene("Menu", LoadSceneMode.Additive);
                }
            });
        }

        public void PlayBackgroundMusic()
        {
            AudioManager.Instance.PlayMusic(bgm);
        }

        public void StopBackgroundMusic()
        {
            AudioManager.Instance.StopMusic();
        }

        public void DimBackgroundMusic(bool force)
        {
            if (force) mixer.SetFloat(lowPassEffect, dimmedLowPassValue);
            else mixer.DOSetFloat(lowPassEffect, dimmedLowPassValue, 0.25f);
        }

        public void OriginalBackgroundMusic(bool force)
        {
            if (force) mixer.SetFloat(lowPassEffect, originalLowPassValue);
            else mixer.DOSetFloat(lowPassEffect, originalLowPassValue, 0.25f);
        }
    }
}
