/*
 * Places a cross-promotion thumbnail over this UI element. Nothing happens while the element's x
 * scale is zero, before the ad controller is ready, or when ads are removed. Preloading starts
 * once, shared by all instances through a static flag, and only if consent and preloading are
 * allowed. Afterwards, the thumbnail is re-shown whenever the element's screen rect changes or
 * this instance was re-enabled. Disabling the element hides the thumbnail and refreshes it when
 * preloading is allowed.
 */
using UnityEngine;

using Five;

namespace Follower
{
	//IMPORTANT: Assign this script directly to UI that you want to show thumbnail
	[RequireComponent(typeof(RectTransform))]
	public class PanelCrossPromo : MonoBehaviour
	{
		/// <summary>
		/// Shared by every instance: the one-time preload flag and the last rect sent to the
		/// thumbnail.
		/// </summary>
		private static bool initialized;
		private static Rect lastRect;

		private RectTransform rectTransform;

		/// <summary>
		/// Per instance: forces one Show after each enable, even when the rect matches lastRect.
		/// </summary>
		private bool localInitialized = false;

		public RectTransform frame;
        public RectTransform placeholder;

        private void Awake()
        {
			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}

			frame.gameObject.SetActive(false);
            placeholder.gameObject.SetActive(false);
        }

		private void OnEnable()
        {
			if (MobileGame.MobileController.IsReady && Singleton<MobileGame.MobileController>.Instance.HasRemoveAds)
			{
				gameObject.SetActive(false);
				return;
			}

			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}
		}

		private void OnDisable()
		{
			if (initialized)
			{
				MobileGame.UI.CrossPromo.Thumbnail.Hide();

				if (MobileGame.MobileController.IsReady && Singleton<MobileGame.MobileController>.Instance.IsAllowedToPreloadAds)
				{
					MobileGame.UI.CrossPromo.Thumbnail.Refresh();
				}
			}

			localInitialized = false;
		}

		private void Update()
		{
			// Zero x scale counts as hidden, so no preload or show is triggered.
			if (transform.localScale.x == 0)
			{
				return;
			}

			if (MobileGame.MobileController.IsReady)
			{
				if (Singleton<MobileGame.MobileController>.Instance.HasRemoveAds)
				{
					gameObject.SetActive(false);
					return;
				}

				var rect = RectToScreenSpace();

				//We only want to kick off ad loading when frame is in the view
				if (!initialized)
				{
					var canPreload = true;

					if (Singleton<MobileGame.MobileController>.Instance.IsGDPRApplicable && !Singleton<MobileGame.MobileController>.Instance.IsGDPRConsentConfirmed)
					{
						canPreload = false;
					}

					if(!Singleton<MobileGame.MobileController>.Instance.IsAllowedToPreloadAds)
                    {
						canPreload = false;
                    }

					if (canPreload)
					{
						MobileGame.UI.CrossPromo.Thumbnail.Preload(false);
						initialized = true;
						ForceShow(rect);

						Debug.Log("Cross Promo initialized");
					}
				}

				if (initialized)
				{
					if (rect.x != lastRect.x || rect.y != lastRect.y || rect.width != lastRect.width || rect.height != lastRect.height || !localInitialized)
					{
						ForceShow(rect);

						Debug.Log("Cross Promo adjusted");
						localInitialized = true;
					}
				}
			}
		}

		private void ForceShow(Rect rect)
		{
			// Position and size are passed as fractions of the screen, and the element's z
			// rotation is negated.
			MobileGame.UI.CrossPromo.Thumbnail.Show(rect.x / Screen.width, rect.y / Screen.height, rect.width / Screen.width, rect.height / Screen.height, -transform.rotation.eulerAngles.z);

			lastRect = rect;
		}

		/// <summary>
		/// Treats transform.position as screen pixels and flips y to a top-left origin. On a
		/// 1920-high screen, y 1500 with size 200x100 and pivot (0.5,0.5) gives y = 420 - 50 = 370
		/// and x = position - 100.
		/// </summary>
		public Rect RectToScreenSpace()
		{
			Vector2 size = Vector2.Scale(rectTransform.rect.size, transform.lossyScale);
			Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
			rect.x -= (rectTransform.pivot.x * size.x);
			rect.y -= ((1.0f - rectTransform.pivot.y) * size.y);
			return rect;
		}
	}
}
