/*
 * Makes the ribbon shake at random intervals. A countdown timer is reset to a random delay between
 * 0.75 and 1.5 seconds each time it runs out. Each expiry starts a DOTween sequence that punches
 * the ribbon's scale and rotation at the same moment.
 */
using DG.Tweening;
using UnityEngine;

namespace Follower
{
    public class DoubleButtonUI : MonoBehaviour
    {
        public RectTransform          ribbon;
        protected   float               shakeTimer;
        protected   Sequence            shakeSequence;
        protected   float               minShakeStart = 0.75f;
        protected   float               maxShakeStart = 1.5f;

        private void Start()
        {
            
        }

        private void Update()
        {
            // The timer starts at zero, so the first shake fires on the first frame.
            shakeTimer -= Time.deltaTime;

            if (shakeTimer <= 0)
            {
                shakeTimer = UnityEngine.Random.Range(minShakeStart, maxShakeStart);

                if (shakeSequence != null)
                {
                    // Finishing the previous sequence first snaps the ribbon to its end state
                    // before the next punches begin.
                    shakeSequence.Complete();
                }

                shakeSequence = DOTween.Sequence();
                shakeSequence.Insert(0, ribbon.DOPunchScale(Vector3.one * 0.2f, 0.15f, 10));
                shakeSequence.Insert(0, ribbon.DOPunchRotation(Vector3.forward * 10, 0.5f, 10));
            }
        }
    }
}
