/*
 * Plays reward animations for coin and experience gains: copies of an icon burst from a screen
 * point and fly to a currency panel, and a "+count" label pops up at that point and fades away.
 * SpawnCurrency picks the coin or experience path by type, and both paths run the shared Spawn
 * routine and then the label tween. As icons arrive, Spawn counts the target's valueToBeAdded down
 * from the full amount to zero. Scatter distance scales with screen width, which Update refreshes
 * every frame.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Follower
{
    public class CurrencyEffectController : Five.Singleton<CurrencyEffectController>
    {
        /// <summary>
        /// Screen width divided by 1242, so the scatter radius stays proportional to the screen; a
        /// 621 px wide screen gives 0.5.
        /// </summary>
        float scaleFactor;

        [System.Serializable]
        public class Currency
        {
            public Image icon;
            public CanvasGroup panel;
        }

        [Header("Icons")]
        public Currency currencyCoin;
        public Currency currencyExperience;

        [Header("Sounds")]
        public AudioClip soundReward;
        public AudioClip soundFinished;

        /// <summary>
        /// Sets scaleFactor at startup by running the same calculation Update does.
        /// </summary>
        void Start()
        {
            Update();
        }

        public void SpawnCurrency(int count, Vector2 position, PanelCurrency target, CurrencyType type)
        {
            // Types other than coin and experience spawn nothing, and this path always uses a
            // black label.
            switch (type)
            {
                case CurrencyType.coin:
                    {
                        SpawnCoins(count, position, target, Color.black);
                        break;
                    }
                case CurrencyType.experience:
                    {
                        SpawnExperience(count, position, target, Color.black);
                        break;
                    }
            }
        }

        public void SpawnCoins(int count, Vector2 position, PanelCurrency target)
        {
            SpawnCoins(count, position, target, Color.black);
        }

        public void SpawnCoins(int count, Vector2 position, PanelCurrency target, Color color)
        {
            Spawn(currencyCoin.icon, count, position, target);

            // The label is parented to this controller and starts at zero scale at the spawn
            // point. It grows to full size in 0.2 s with overshoot, then after a 1 s delay fades
            // over 0.5 s and destroys itself. It appears even when Spawn returns early.
            var panel = Instantiate(currencyCoin.panel, transform);
            panel.gameObject.SetActive(true);
            panel.transform.localScale = Vector3.zero;
            panel.transform.position = position;
            panel.GetComponentInChildren<TextMeshProUGUI>().text = "+" + count;
            panel.GetComponentInChildren<TextMeshProUGUI>().color = color;
            panel.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
            panel.DOFade(0, 0.5f).SetDelay(1f).OnComplete(() => {
                Destroy(panel.gameObject);
            });
        }

        public void SpawnExperience(int count, Vector2 position, PanelCurrency target)
        {
            SpawnExperience(count, position, target, Color.black);
        }

        public void SpawnExperience(int count, Vector2 position, PanelCurrency target, Color color)
        {
            Spawn(currencyExperience.icon, count, position, target);

            // Same label sequence as the coin path, using the experience panel prefab.
            var panel = Instantiate(currencyExperience.panel, transform);
            panel.gameObject.SetActive(true);
            panel.transform.localScale = Vector3.zero;
            panel.transform.position = position;
            panel.GetComponentInChildren<TextMeshProUGUI>().text = "+" + count;
            panel.GetComponentInChildren<TextMeshProUGUI>().color = color;
            panel.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
            panel.DOFade(0, 0.5f).SetDelay(1f).OnComplete(() => {
                Destroy(panel.gameObject);
            });
        }

        public void Spawn(Image icon, int count, Vector2 position, PanelCurrency target)
        {
            // A zero count or a missing target spawns no icons and leaves valueToBeAdded
            // untouched.
            if (count == 0)
            {
                return;
            }

            if (target == null)
            {
                return;
            }

            // The icon count grows in steps with the amount: one icon per unit up to 10, so 50
            // gives 5 and 3000 gives 15, with a cap of 25 above 11000.
            int spawnCount = 0;
            if (count <= 10)
            {
                spawnCount = count;
            }
            else if (count <= 100)
            {
                spawnCount = 5;
            }
            else if (count <= 900)
            {
                spawnCount = 9;
            }
            else if (count <= 5000)
            {
                spawnCount = 15;
            }
            else if (count <= 11000)
            {
                spawnCount = 20;
            }
            else
            {
                spawnCount = 25;
            }

            // These locals are captured by every icon's completion callback, so each arrival
            // advances the same shared countdown.
            var valueToBeAdded = (float)count;
            float lerp = 0;
            target.valueToBeAdded = count;

            int added = 0;

            Five.AudioManager.Instance.Play(soundReward);

            for (int i = 0; i < spawnCount; i++)
            {
                var newIcon = Instantiate(icon, transform);
                newIcon.gameObject.SetActive(true);
                newIcon.transform.position = position;

                // Each icon first scatters to a random point within 180 scaled pixels, then flies
                // to the target. Durations lengthen with the index, so arrivals are staggered:
                // icon 2 takes 0.4 s, then 0.36 s.
                var seq = DOTween.Sequence();
                seq.Append(newIcon.transform.DOMove(position + (Random.insideUnitCircle * 180 * scaleFactor), 0.3f + (i * 0.05f)).SetEase(Ease.OutQuad));
                seq.Append(newIcon.transform.DOMove(target.transform.position, 0.3f + (i * 0.03f)).SetEase(Ease.InQuad));
                seq.OnComplete(() =>
                {
                    Destroy(newIcon.gameObject);
                    added++;
                    if (soundFinished != null)
                    {
                        Five.AudioManager.Instance.Play(soundFinished);
                    }

                    // Skips the countdown if the target panel was destroyed while icons were in
                    // flight.
                    if (target != null)
                    {
                        // Each arrival moves the pending amount 1/spawnCount closer to zero; 50
                        // coins with 5 icons show 40, 30, 20, 10, then 0.
                        lerp += 1f / spawnCount;
                        target.valueToBeAdded = Mathf.RoundToInt(Mathf.Lerp(valueToBeAdded, 0, lerp));
                        // Forces exactly zero after the last icon, because the summed float
                        // fractions may not reach 1.
                        if (added >= spawnCount)
                        {
                            target.valueToBeAdded = 0;
                        }
                    }
                });
                seq.Play();
            }
        }

        void Update()
        {
            scaleFactor = Screen.width / 1242f;
        }
    }
}
