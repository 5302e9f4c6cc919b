/*
 * Runs the shop scene. On Start it fills the coin and bundle tabs from the id arrays set on the
 * component, then plays the panel's entry animation. The nested UserInterface reuses existing coin
 * cards and creates one card per unbought bundle inside its promo window. It sizes both containers
 * for a two-column coin grid and a one-column bundle list, and wires each card's button to an
 * in-app purchase. Show and Hide chain DOTween steps and return their total time;
 * HideUserInterface waits that long before calling back, so Back leaves only after the panel has
 * animated out.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

using Five;
using MobileGame;

namespace Follower
{
    public class ShopController : SceneSingleton<ShopController>
    {
        //***** ACTION *****//

        public Action OnWatchFreeCoin;

        //***** PUBLIC *****//

        public string[] coins;

        /// <summary>
        /// Bundle ids in display order; unknown ids resolve through Shop.GetBundle to the first
        /// bundle. The coins array above maps by index onto the existing child cards of
        /// coinsContainer.
        /// </summary>
        public string[] bundles;

        public UserInterface userInterface;

        /// <summary>
        /// Cards are filled before Show, so the entry animation reveals populated tabs.
        /// </summary>
        private void Start()
        {
            InitializeUserInterface();
            ShowUserInterface();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Releases every subscriber, so the delegate holds no handlers once this controller is
            // destroyed.
            if (OnWatchFreeCoin != null) OnWatchFreeCoin = null;
        }

        public void FreeCoin()
        {
			// The result callback acts only on success; a failed or skipped ad grants nothing.
			MobileController.Instance.ShowRewardedAd((success)=>
				{
			 		if (success)
                	{
                    	AppController.Instance.IncrementWatchAdsMission();

                    	int amount = 50;

                    	UserData.AddCoins(amount);
                    	// The coin effect starts at the free-coin button and targets PanelCoin,
                    	// matching the 50 coins just added.
                    	CurrencyEffectController.Instance.SpawnCoins(amount, userInterface.buttonFreeCoin.position, PanelCoin.Instance, Color.white);

                    	if (OnWatchFreeCoin != null)
                    	{
                        	OnWatchFreeCoin();
                    	}
                	}
				}, "free_coin"
			);
        }

        private void InitializeUserInterface()
        {
            userInterface.Initialize(coins, bundles);
        }

        public void ShowUserInterface()
        {
            userInterface.Show();
        }

        public void HideUserInterface(Action<bool> callback)
        {
            // Runs as a coroutine on this component, so it stops if the controller is disabled or
            // destroyed before the wait ends.
            StartCoroutine(HideUserInterfaceCoroutine(callback));
        }

        System.Collections.IEnumerator HideUserInterfaceCoroutine(Action<bool> callback)
        {
            // Hide starts its tweens and returns their total length, so the callback runs only
            // once the panel is fully hidden.
            yield return new WaitForSeconds(userInterface.Hide());
            // Always passes true; no path passes false.
            callback(true);
        }

        public void Back()
        {
            HideUserInterface(done =>
            {
                // The done flag is ignored; scene navigation happens only after the hide animation
                // finishes.
                AdditiveSceneManager.Instance.Back();
            });
        }

        #region UserInterface Implementation

        /// <summary>
        /// Serializable so its references can be assigned in the Inspector on the controller.
        /// </summary>
        [Serializable]
        public class UserInterface : BaseUserInterfacePanel
        {
            public RectTransform topBar;
            public RectTransform title;

            public RectTransform tabs;
            public RectTransform buttonFreeCoin;

            public RectTransform contents;

            /// <summary>
            /// Rest values captured by Initialize() before the elements are moved off screen or
            /// scaled to zero. Show tweens back to them, and Hide moves relative to them.
            /// </summary>
            protected Vector3 originalPositionTopBar;
            protected Vector3 originalScaleTitle;
            protected Vector3 originalScaleTabs;
            protected Vector3 originalScaleButtonFreeCoin;
            protected Vector3 originalPositionContents;

            #region Independet

            public TabLayout tabLayout;

            [Serializable]
            public class TabLayout
            {
                [Serializable]
                public class Tab
                {
                    public RectTransform itself;
                    public Image background;
                    public Button button;

                    public RectTransform container;

                    /// <summary>
                    /// Fills background and button from the tab's own GameObject when they are not
                    /// assigned. Enable and Disable call this lazily.
                    /// </summary>
                    public void Initialize()
                    {
                        if (background == null)
                        {
                            background = itself.gameObject.GetComponent<Image>();
                        }

                        if (button == null)
                        {
                            button = itself.gameObject.GetComponent<Button>();
                        }
                    }

                    public RectTransform Enable(Color colorBackground)
                    {
                        Initialize();

                        this.background.color = colorBackground;
                        this.container.gameObject.SetActive(true);

                        // The returned container becomes the ScrollRect's content, so the shared
                        // scroll view scrolls whichever tab is open.
                        return container;
                    }

                    public void Disable(Color colorBackground)
                    {
                        Initialize();

                        this.background.color = colorBackground;
                        this.container.gameObject.SetActive(false);
                    }
                }

                public Tab[] tab;
                public ScrollRect scrollRect;

                public Color enabledColorBackground;
                public Color disabledColorBackground;

                /// <summary>
                /// Starts at 1, so Initialize opens the second tab first. Enable then keeps it set
                /// to the last opened tab.
                /// </summary>
                private int index = 1;

                public void Initialize()
                {
                    for (int i = 0; i < tab.Length; i++)
                    {
                        // A copy of the loop variable, so each listener opens its own tab rather
                        // than the final value of i.
                        int index = i;
                        tab[i].button.onClick.AddListener(() =>
                        {
                            Enable(index);
                        });
                    }

                    Enable(this.index);
                }

                /// <summary>
                /// Colors the chosen tab as enabled and every other tab as disabled. An index
                /// outside the array disables all tabs and leaves scrollRect.content unchanged.
                /// </summary>
                public void Enable(int index)
                {
                    this.index = index;
                    for (int i = 0; i < tab.Length; i++)
                    {
                        if (i == index)
                        {
                            scrollRect.content = tab[i].Enable(enabledColorBackground);
                        }
                        else
                        {
                            tab[i].Disable(disabledColorBackground);
                        }
                    }
                }
            }

            #endregion

            #region ContainersTabs

            public RectTransform coinsContainer;

            public class FreeCoins
            {
                public RectTransform itself;

                public TextMeshProUGUI amount;

                /// <summary>
                /// Writes the label as FREE + the amount, 50 when no value is given.
                /// </summary>
                public void Initialize(int amountValue = 50)
                {
                    amount.text = "FREE +" + amountValue.Format();
                }
            }

            public class Item
            {
                public RectTransform itself;

                public TextMeshProUGUI gain;
                public TextMeshProUGUI cost;

                /// <summary>
                /// Writes the gain and a cost prefixed with USD, using 1500 and 0.99 when no values
                /// are given.
                /// </summary>
                public void Initialize(int gainValue = 1500, float costValue = 0.99f)
                {
                    gain.text = gainValue.Format();
                    cost.text = "USD " + costValue.Format();
                }
            }

            public GameObject bundlePrefab;
            public RectTransform bundlesContainer;

            #endregion

            #region Implementation

            /// <summary>
            /// base.Initialize runs on every call, but the tab wiring and the capture of rest
            /// values happen only once. Without that guard, tab listeners would be added again and
            /// fire twice.
            /// </summary>
            protected override void Initialize()
            {
                base.Initialize();

                if (initialized) return;

                tabLayout.Initialize();

                // Each helper returns the element's rest value and leaves the element in its
                // hidden state, ready for Show.
                originalPositionTopBar = topBar.SetToTopLocal();
                originalScaleTitle = title.SetToZeroScale();
                originalScaleTabs = tabs.SetToZeroScale();
                originalScaleButtonFreeCoin = buttonFreeCoin.SetToZeroScale();
                originalPositionContents = contents.SetToBottomLocal();

                initialized = true;
            }

            public void Initialize(string[] coins, string[] bundles)
            {
                // Coin cards are never created here: only children already under coinsContainer
                // are reused, so ids beyond the child count are ignored.
                int coinCardCount = coinsContainer.transform.childCount;

                if (coins.Length > 0)
                {

                    GridLayoutGroup gridLayout = coinsContainer.gameObject.GetComponent<GridLayoutGroup>();

                    //size 
                    Vector2 size = coinsContainer.sizeDelta;
                    int coinCount = coins.Length;

                    // if odd 
                    int rowCount = (coinCount % 2 != 0) ? coinCount / 2 + 1 : coinCount / 2;

                    // Twice the grid's top padding plus 360 reserved above the cards.
                    float topPaddingUpPocket = gridLayout.padding.top + gridLayout.padding.top + 360 /*PocketBar ++ FreeCoins*/;

                    float sizeParentCoins = gridLayout.cellSize.y * rowCount;
                    float spacingCoins = gridLayout.spacing.y * rowCount;

                    // Example: top padding 20, cell height 300, spacing 30 and 3 rows give 40 +
                    // 360 + 900 + 90 = 1390.
                    float resultHeightCoins = topPaddingUpPocket + sizeParentCoins + spacingCoins;

                    size.y = resultHeightCoins;

                    coinsContainer.sizeDelta = size;
                }

                for (int i = 0; i < coins.Length; i++)
                {
                    if (i < coinCardCount)
                    {
                        GameObject go = coinsContainer.transform.GetChild(i).gameObject;
                        ShopCoinUI coin = go.GetComponent<ShopCoinUI>();

                        if (coin != null)
                        {
                            // A child without ShopCoinUI is left as it is and gets no purchase
                            // listener.
                            coin.Initialize(coins[i]);
                            go.SetActive(true);

                            Button button = go.GetComponent<Button>();
                            // The purchase result is ignored here. Calling this Initialize again
                            // adds a second listener to the same button.
                            button.onClick.AddListener(() =>
                            {
                                Five.IAPManager.Instance.Purchase(AppController.IapId(coin.shopCoin.id), result =>
                                {
                                });
                            });
                        }
                    }
                }

                if (bundles.Length > 0)
                {
                    GridLayoutGroup gridLayout = bundlesContainer.gameObject.GetComponent<GridLayoutGroup>();

                    //size 
                    Vector2 size = bundlesContainer.sizeDelta;
                    int bundleCount = bundles.Length;

                    // One bundle row per id in bundles, counted over every id, including ids the
                    // loop below skips as bought or outside their promo window.
                    float topPaddingUpPocket = gridLayout.padding.top + gridLayout.padding.top + 360 /*PocketBar ++ FreeCoins*/;
                    float sizeParentBundles = gridLayout.cellSize.y * bundleCount;
                    float spacingBundles = gridLayout.spacing.y * bundleCount;

                    float resultHeightBundles = topPaddingUpPocket + sizeParentBundles + spacingBundles;

                    size.y = resultHeightBundles;

                    bundlesContainer.sizeDelta = size;
                }

                for (int i = 0; i < bundles.Length; i++)
                {
                    // Bundles already bought get no card.
                    if (!AppController.Instance.IsBundleBought(bundles[i]))
                    {
                        GameObject bundleObject = Instantiate(bundlePrefab);

                        ShopBundleUI bundle = bundleObject.GetComponent<ShopBundleUI>();
                        ShopBundle shopBundle = Shop.GetBundle(bundles[i]);

                        if (Shop.IsBundleLimited(shopBundle))
                        {
                            ShopBundleLimited shopBundleLimited = (ShopBundleLimited)shopBundle;
                            // Limited bundles appear only inside their promo window; a skipped one's
                            // instantiated object is destroyed.
                            if (!shopBundleLimited.IsLimitedPromoStarted() || shopBundleLimited.IsLimitedPromoExpired())
                            {
                                Destroy(bundleObject);
                                continue;
                            }
                        }

                        bundle.Initialize(shopBundle);
                        // SetParent keeps the world transform by default, which can change
                        // localScale under a scaled canvas, so the scale is reset to one.
                        bundleObject.transform.SetParent(bundlesContainer);
                        bundleObject.transform.localScale = Vector3.one;
                        bundleObject.SetActive(true);

                        Button button = bundleObject.GetComponent<Button>();
                        // bundleObject and bundle are declared inside the loop, so each listener
                        // refers to its own card.
                        button.onClick.AddListener(() =>
                        {
                            Five.IAPManager.Instance.Purchase(AppController.IapId(bundle.shopBundle.id), result =>
                            {
                                switch (result)
                                {
                                    case IAPManager.PurchaseResult.Success:
                                        {
                                            // On success the menu interface is rebuilt and the
                                            // card removed. Any other result leaves the card in
                                            // place so it can be bought later.
                                            SceneSingleton<MenuController>.Instance.InitializeUserInterface();
                                            Destroy(bundleObject);
                                        }
                                        break;
                                }
                            });
                        });
                    }
                }
            }

            public override float Show()
            {
                // Each step starts at a running delay. With animationDuration 0.4 and base delay
                // d, the background fades at d and the top bar moves at d + 0.4. Title, tabs,
                // free-coin button and contents then each start 0.2 later, and the method returns
                // d + 1.4.
                float delay = base.Show();

                var tweens = DG.Tweening.DOTween.Sequence();

                // Fades the background to alpha 200/255, leaving it partly transparent.
                tweens.Insert(delay,
                    Utility.Show(background.gameObject, background.DOFade(200f / 255f, animationDuration))
                );

                delay += animationDuration;

                tweens.Insert(delay,
                    Utility.Show(topBar.gameObject, topBar.DOLocalMove(originalPositionTopBar, animationDuration))
                );

                delay += animationDuration / 2f;

                tweens.Insert(delay,
                    Utility.Show(title.gameObject, title.DOScale(originalScaleTitle, animationDuration))
                );

                delay += animationDuration / 2f;

                tweens.Insert(delay,
                    Utility.Show(tabs.gameObject, tabs.DOScale(originalScaleTabs, animationDuration / 2f))
                );

                delay += animationDuration / 2f;

                tweens.Insert(delay,
                    Utility.Show(buttonFreeCoin.gameObject, buttonFreeCoin.DOScale(originalScaleButtonFreeCoin, animationDuration / 2f))
                );

                delay += animationDuration / 2f;

                tweens.Insert(delay,
                    Utility.Show(contents.gameObject, contents.DOLocalMove(originalPositionContents, animationDuration / 2f))
                );

                delay += animationDuration / 2f;

                return delay;
            }

            public override float Hide()
            {
                // Plays Show's steps in reverse order, each half a duration long and half a
                // duration apart. The returned total is the base delay plus 3 × animationDuration.
                float delay = base.Hide();

                var tweens = DG.Tweening.DOTween.Sequence();

                tweens.Insert(delay,
                     Utility.Hide(contents.gameObject, contents.DOLocalMove(originalPositionContents + Vector3.down * Screen.height * 2f, animationDuration / 2f))
                );

                delay += animationDuration / 2f;

                tweens.Insert(delay,
                    Utility.Hide(buttonFreeCoin.gameObject, buttonFreeCoin.DOScale(0f, animationDuration / 2f))
                );

                delay += animationDuration / 2f;

                tweens.Insert(delay,
                    Utility.Hide(tabs.gameObject, tabs.DOScale(0f, animationDuration / 2f))
                );

                delay += animationDuration / 2f;

                tweens.Insert(delay,
                    Utility.Hide(title.gameObject, title.DOScale(0f, animationDuration / 2f))
                );

                delay += animationDuration / 2f;

                tweens.Insert(delay,
                    Utility.Hide(topBar.gameObject, topBar.DOLocalMove(originalPositionTopBar + Vector3.up * Screen.height * 2f, animationDuration / 2f))
                );

                delay += animationDuration / 2f;

                tweens.Insert(delay,
                    Utility.Hide(background.gameObject, background.DOFade(0f, animationDuration / 2f))
                );

                delay += animationDuration / 2f;

                return delay;
            }

            #endregion
        }

        #endregion
    }
}
