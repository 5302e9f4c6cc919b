/*
 * Coin counter panel. Enabled panels stack in a static list, and Instance returns the most
 * recently enabled one. Every frame, it shows the stored coin balance minus the amount still
 * pending, rewriting the text only when that number changes; a button or OnClick opens the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Five;
using TMPro;

namespace Follower
{
	public class PanelCoin : PanelCurrency
	{
		private static List<PanelCoin> activePanelCoins = new List<PanelCoin>();

		public Button button;
		public TextMeshProUGUI valueText;

		public static PanelCoin Instance
        {
            get
            {
                if (activePanelCoins.Count == 0)
                {
                    return null;
                }

                return activePanelCoins[activePanelCoins.Count - 1];
            }
        }

		protected override long GetCurrentValue()
		{
			return UserData.Coins;
		}

		private void OnEnable()
		{
			activePanelCoins.Add(this);

			// A listener is only added when the button is found on this object; an
			// Inspector-assigned button gets none here.
			if (button == null)
			{
				button = GetComponent<Button>();

				if (button != null)
				{
					button.onClick.AddListener(() =>
					{
						Singleton<AppController>.Instance.OpenShop();
					});
				}
			}
		}

		private void OnDisable()
		{
			activePanelCoins.Remove(this);
		}

		private void Start()
		{
			image = GetComponentInChildren<Image>();
			// Calling Update here fills the text immediately; the starting lastValue of -1 makes
			// the first comparison differ.
			Update();
		}

		private void Update()
		{
			// Subtracting valueToBeAdded holds the display below the stored balance while an
			// amount is still pending.
			var value = GetCurrentValue() - valueToBeAdded;

			if (lastValue != value)
			{
				lastValue = value;
				valueText.text = lastValue.ToString();
			}
		}

		public void OnClick()
		{
			Singleton<AppController>.Instance.OpenShop();
		}

		public void OnClickClearData()
		{
			// Wipes every SecurePrefs entry, not just the coin count.
			SecurePrefs.Clear();
		}
	}
}
