/*
 * Runs a prize wheel in the additively loaded Gacha scene. Spin disables input and starts a
 * coroutine that tweens the wheel through several turns. The coroutine works out the prize from
 * the same random angles the tween uses and waits for the tween to end. It then pays the coins,
 * saves and re-enables input, and finally reveals the spin-again and skip buttons. SpinAgain
 * reloads the scene after a successful rewarded ad and falls back to Skip otherwise; Skip unloads
 * the scene and sets done.
 */
using Five;
using MobileGame;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Follower
{
public class GachaController : SceneSingleton<GachaController>
{
    public RectTransform wheel;
    public Button buttonSpin;
    public Button buttonSpinAgain;
    public Button buttonSkip;

    [Header("Sounds")]
    public AudioClip soundSpin;

    protected override void Awake()
	{
        base.Awake();
        done = false;
    }

	private float startRotation;
	private int coins;

	public bool done;

    // Start is called before the first frame update
    void Start()
    {
		// Starting offset, used again below both for the tween target and for the prize
		// calculation.
		startRotation = Random.Range(0, 360);
		wheel.rotation = Quaternion.Euler(0f, 0f, -startRotation);
		buttonSpinAgain.gameObject.SetActive(false);
        buttonSkip.gameObject.SetActive(false);
        buttonSpinAgain.transform.localScale = Vector3.zero;
        buttonSkip.transform.localScale = Vector3.zero;
    }

    public void Spin()
	{

        Singleton<MobileController>.Instance.DisableInput();
        StartCoroutine(SpinCoroutine());
    }

	public void SpinAgain()
	{
        Singleton<MobileController>.Instance.ShowRewardedAd((bool success) =>
        {
            if (success)
            {
                Singleton<AppController>.Instance.IncrementWatchAdsMission();

                // Reloading the scene gives a fresh wheel with new random angles and buttons reset
                // by Start.
                SceneManager.UnloadSceneAsync("Gacha");
                SceneManager.LoadScene("Gacha", LoadSceneMode.Additive);
            }
            else
            {
                Skip();
            }
        }, "spin_again");
    }

    IEnumerator SpinCoroutine()
	{
        yield return Wait.For(0.3f);

        buttonSpin.transform.DOComplete();
        buttonSpin.transform.DOScale(0, 0.2f);

        float degreesSinceTick = 0;
        float lastRotation = wheel.transform.eulerAngles.z;
        float rotation = Random.Range(0, 360f);
        // The integer Random.Range excludes its upper bound, so the wheel makes 8 or 9 full turns
        // plus both offsets; the minus sign matches the negated start rotation.
        float targetRotation = -((Random.Range(8, 10) * 360) + startRotation + rotation);
        wheel.DORotate(new Vector3(0, 0, targetRotation), Random.Range(5f, 7f), RotateMode.FastBeyond360)
        .SetEase(Ease.OutQuart)
        .OnUpdate(() =>
        {
            float rotationDelta = Mathf.Abs(wheel.transform.rotation.eulerAngles.z - lastRotation);
            lastRotation = wheel.transform.rotation.eulerAngles.z;

            degreesSinceTick += rotationDelta;
            // Plays the tick sound once per 50 degrees of accumulated turning.
            if (degreesSinceTick >= 50)
            {
                Singleton<AudioManager>.Instance.Play(soundSpin, Random.Range(0.5f, 1f));
                degreesSinceTick = 0;
            }
        });

        int totalPrizes = 6;
        float degreesPerPrize = 360f / totalPrizes;
        // The sum modulo 360, divided by 60, gives 0–5, which is reversed into 5–0; e.g. a start
        // of 100 and a rotation of 30 give 130, floor 2, prize index 3 and 20 coins.
        int prizeIndex = totalPrizes - Mathf.FloorToInt(((startRotation + rotation) % 360) / degreesPerPrize) - 1;

		coins = 0;
		switch (prizeIndex)
		{
			case 0:
				coins = 30;
				break;
			case 1:
				coins = 5;
				break;
			case 2:
				coins =40;
				break;
			case 3:
				coins = 20;
				break;
			case 4:
				coins = 50;
				break;
			case 5:
				coins = 5;
				break;
			default:
				coins = 50;
				break;
		}

        // Coins are paid only after the wheel has stopped.
        while (DOTween.IsTweening(wheel))
        {
			yield return null;
		}

		if (coins > 0)
		{
			SecurePrefs.AddLong("tk_spin", coins);

			UserData.AddCoins(coins);

			Singleton<CurrencyEffectController>.Instance.SpawnCoins(coins, wheel.transform.position, PanelCoin.Instance, Color.white);


		}

		Singleton<MobileController>.Instance.SaveProgress();
        Singleton<MobileController>.Instance.EnableInput();

        yield return Wait.For(1.5f);

        buttonSpinAgain.gameObject.SetActive(true);
        buttonSpinAgain.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);

        yield return Wait.For(2f);

        buttonSkip.gameObject.SetActive(true);
        buttonSkip.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
    }

    public void Skip()
	{
        SceneManager.UnloadSceneAsync("Gacha");
        done = true;
    }
}
}
