using System;

using DG.Tweening;
using UnityEngine;

namespace Five
{
    /// <summary>
    /// A full-screen cover faded in and out between screens. Show fades the cover in and then
    /// calls back (callers swap scenes there); Hide fades it out and then calls back.
    /// </summary>
    public class FadeController : Singleton<FadeController>
    {
        /// <summary>
        /// The cover; when none is set, Awake makes a child "Cover" with a CanvasGroup.
        /// </summary>
        public CanvasGroup cover;
        public float duration = 0.3f;

        public bool isFading;

        protected override void Awake()
        {
            base.Awake();
            if (Instance != this) { return; }

            if (cover == null)
            {
                GameObject coverObject = new GameObject("Cover");
                coverObject.transform.SetParent(transform);
                cover = coverObject.AddComponent<CanvasGroup>();
            }
        }

        public static void Show(Action onShown)
        {
            Instance.Fade(1f, onShown);
        }

        public static void Hide(Action onHidden)
        {
            Instance.Fade(0f, onHidden);
        }

        private void Fade(float alpha, Action onDone)
        {
            // A fade still running is finished first, so its callback is not lost.
            cover.DOKill(true);
            isFading = true;
            cover.gameObject.SetActive(true);
            cover.DOFade(alpha, duration).SetUpdate(true).OnComplete(() =>
            {
                isFading = false;
                if (alpha == 0f)
                {
                    cover.gameObject.SetActive(false);
                }
                if (onDone != null) { onDone(); }
            });
        }
    }
}
