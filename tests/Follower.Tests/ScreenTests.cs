/*
 * These tests go through the menu screens and the framework services behind them: settings, shop,
 * cosmetics, skins, currency panels, cross promotion, localization and the mobile controller. They
 * trigger screen buttons by handler name or by click. They switch the test store, ads and
 * remote-variable doubles to steer purchases, rewarded videos and timed events. Results are read
 * back from SecurePrefs, UserData, popups, the texts on screen and the log. OpenShop and
 * OpenCosmetics open a screen and wait for it to settle before each test works its buttons.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Five;
using Five.Examples;
using MobileGame;
using MobileGame.UI;
using Play;
using Xunit;

namespace Follower.Tests
{
    /// <summary>The menu's screens and the framework's services, driven through their buttons.</summary>
    public class ScreenTests : TestWorld
    {
        [Fact]
        public void SettingsTogglesRemoveAdsCloudAndConsent()
        {
            // Before any answer the ads SDK has no consent.
            Assert.False(Advertisements.Instance.UserConsent);
            Call<MenuController>("Settings");
            RunUntil(() => Live<SettingsController>() != null, 5f);
            Run(1f);
            Call<SettingsController>("ToggleSFX");
            Call<SettingsController>("ToggleBGM");
            // Both toggles start unmuted, so a single call mutes each one.
            Assert.True(MobileController.Instance.IsSFXMuted);
            Assert.True(MobileController.Instance.IsMuted);

            GameObject removeAds = Live<ButtonRemoveAds>().gameObject;
            // The click returns "ok" because the button could be pressed; the test store starts
            // out refusing payments, so the purchase fails with a popup.
            Assert.Equal("ok", Scenes.Click("ButtonRemoveAds"));
            Assert.Equal("Purchase failed.", MNPopup.Current.message);
            Press("OK");
            Assert.False(MobileController.Instance.HasRemoveAds);
            TestStore.SetPaying(true);
            Scenes.Click("ButtonRemoveAds");
            Press("OK");
            // Once the store pays, the purchase sets the remove-ads flag and the button hides
            // itself.
            Assert.True(MobileController.Instance.HasRemoveAds);
            Assert.False(removeAds.activeSelf);

            SecurePrefs.SetLong("user_coin", 77);
            Call<SettingsController>("SaveProgress");
            Run(0.5f);
            // The first popup button confirms the save of 77 coins.
            Press(MNPopup.Current.Buttons[0]);
            SecurePrefs.SetLong("user_coin", 3);
            Call<SettingsController>("LoadProgress");
            Press("Load");
            Run(0.5f);
            // Loading brings back the saved 77 coins over the later 3, and the muted SFX setting
            // is kept as well.
            Assert.Equal(77, UserData.Coins);
            Assert.True(MobileController.Instance.IsSFXMuted);

            Call<SettingsController>("ShowGDPR");
            RunUntil(() => Live<GDPRController>() != null, 5f);
            Call<GDPRController>("Accept");
            Run(1f);
            Assert.True(MobileController.Instance.IsGDPRConsentConfirmed);
            // Accepting the consent screen passes consent to the ads SDK, turns analytics on and
            // stops limiting tracking.
            Assert.True(Advertisements.Instance.UserConsent);
            Assert.True(UnityEngine.Analytics.Analytics.enabled);
            Assert.False(UnityEngine.Analytics.Analytics.limitUserTracking);

            // The next launch, ads removed: no banner.
            Advertisements.Instance.HideBanner();
            Restart();
            Assert.False(Advertisements.Instance.IsBannerVisible);
        }

        private void OpenShop()
        {
            Call<MenuController>("Shop");
            RunUntil(() => Live<ShopController>() != null, 5f);
            Run(1f);
        }

        private static Button[] Cards<T>() where T : Component
        {
            return Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).Select(c => c.GetComponent<Button>()).ToArray();
        }

        [Fact]
        public void ShopPurchasesRefusedUnpaidCreditedPaid()
        {
            // The winter bundle on sale for 1 day 2 hours 3 minutes and 30 seconds more.
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            RemoteVars.Add("winter2018", "start", now - 60);
            // 93810 s is 86400 + 7200 + 180 + 30.
            RemoteVars.Add("winter2018", "finish", now + 93810);
            OpenShop();
            ShopCoinUI coin = Object.FindObjectsOfType<ShopCoinUI>().First(c => c.gameObject.activeInHierarchy);
            // With the store not paying, buying a coin pack is refused.
            Scenes.Click(coin.name);
            // Tab 0 holds the bundles and tab 1 the coin packs.
            Live<ShopController>().userInterface.tabLayout.tab[0].button.onClick.Invoke();
            Run(0.1f);
            ShopBundleUI winter = Object.FindObjectsOfType<ShopBundleUI>().First(b => b.shopBundle != null && b.shopBundle.id == "bundle.winter2018");
            // Only the prefix is checked, because the seconds count down while the test runs.
            Assert.StartsWith("1D 2H 3M ", winter.textStatus.text);
            ShopBundleUI bundle = Object.FindObjectsOfType<ShopBundleUI>().First(c => c.transform.parent != null);
            bundle.GetComponent<Button>().onClick.Invoke();
            Run(0.5f);
            // Both refused purchases left the balance at 0 and the bundle unbought.
            Assert.Equal(0, UserData.Coins);
            Assert.False(AppController.Instance.IsBundleBought(bundle.shopBundle.id));

            // Each refused purchase left a popup, so they are dismissed until none remain.
            while (MNPopup.Dismiss())
            {
            }
            TestStore.SetPaying(true);
            Live<ShopController>().userInterface.tabLayout.tab[1].button.onClick.Invoke();
            Scenes.Click(coin.name);
            Run(0.5f);
            Assert.Equal(coin.shopCoin.amount, UserData.Coins);
            bundle.GetComponent<Button>().onClick.Invoke();
            Run(0.5f);
            // The bundle adds its coinValue on top of the coin pack, so the balance is the sum of
            // the two.
            Assert.Equal(coin.shopCoin.amount + bundle.shopBundle.coinValue, UserData.Coins);
            // On failure the message lists only the log lines about the store.
            Assert.True(AppController.Instance.IsBundleBought(bundle.shopBundle.id), string.Join("\n", log.ToString().Split('\n').Where(l => l.Contains("Store") || l.Contains("IAP"))));
            // A bought bundle's card is removed from the shop.
            Assert.False(Object.FindObjectsOfType<ShopBundleUI>().Any(b => ReferenceEquals(b, bundle)), "the bought bundle's card is still shown");
        }

        [Fact]
        public void ShopFreeCoinsAfterAdElseErrorDialog()
        {
            OpenShop();
            Call<ShopController>("FreeCoin");
            Run(2f);
            // A rewarded ad watched to the end pays 50 coins, and the amount is shown on screen.
            Assert.Equal(50, UserData.Coins);
            Assert.Contains("50", Texts());

            // With no ad available, an error dialog opens and no coins are paid.
            Advertisements.adsAvailable = false;
            Call<ShopController>("FreeCoin");
            Assert.Equal("Whoops!", MNPopup.Current.title);
            Assert.Equal(50, UserData.Coins);
        }

        private void OpenCosmetics()
        {
            Call<MenuController>("CosmeticSelector");
            RunUntil(() => Live<CosmeticsController>() != null, 5f);
            Run(1f);
        }

        [Fact]
        public void CosmeticsBrowseBuyEquipAdRate()
        {
            OpenCosmetics();
            // The first priced cosmetic after the default entry; each NextCosmetic moves one
            // place, so steps equals its index.
            CosmeticsItem item = Cosmetics.allCosmetics.Skip(1).First(c => c.price > 0);
            int steps = Cosmetics.allCosmetics.IndexOf(item);
            for (int i = 0; i < steps; i++)
            {
                Call<CosmeticsController>("NextCosmetic");
            }
            // At 0 coins the purchase does nothing.
            Call<CosmeticsController>("BuyCosmetic");
            Assert.False(SecurePrefs.GetBool("user_cosmetic_" + item.id));
            UserData.AddCoins(item.price + 5);
            Call<CosmeticsController>("BuyCosmetic");
            Run(0.5f);
            Assert.True(SecurePrefs.GetBool("user_cosmetic_" + item.id));
            // Topping up by the price plus 5 leaves exactly 5 after the purchase.
            Assert.Equal(5, UserData.Coins);
            Call<CosmeticsController>("EquipCosmetic");
            Assert.Equal(item.id, SecurePrefs.GetString("user_equipped_cosmetic"));

            Call<CosmeticsController>("WatchAd");
            // Watching an ad here counts one step toward the WatchAd mission.
            Assert.Equal(1, SecurePrefs.GetInt("mission_WatchAd"));
            Call<CosmeticsController>("OnClickRateToUnlock");
            // Rating to unlock opens the app's store page once.
            Assert.Equal(1, Logged("OpenURL: market://details?id=com.example.follower"));
        }

        [Fact]
        public void BodySkinCardBuysThenEquips()
        {
            SkinsBodyItem card = Scenes.Filled(Scenes.Add<SkinsBodyItem>("BodyCard"));
            SkinsBody body = Skins.allBody.First(b => !Skins.IsBodyUnlocked(b.id));
            // The price is fixed at 40 so that the amount of coins needed is known.
            body.price = 40;
            card.Init(body.id);
            Assert.True(card.panelLocked.activeSelf);
            card.OnClick();
            // A click without enough coins does not unlock the skin.
            Assert.False(Skins.IsBodyUnlocked(body.id));
            UserData.AddCoins(body.price);
            card.OnClick();
            Assert.True(Skins.IsBodyEquipped(body.id));
            // One click with enough coins buys and equips the skin and spends the whole 40.
            Assert.Equal(0, UserData.Coins);
            card.Init(body.id);
            // Initialising the card again shows the equipped panel in place of the locked one.
            Assert.True(card.panelEquipped.activeSelf);
        }

        [Fact]
        public void CoinAndXpPanelsFollowTheCoinEffect()
        {
            CurrencyEffectController.Instance.SpawnCoins(10, Vector2.zero, PanelCoin.Instance);
            UserData.AddCoins(10);
            Run(0.1f);
            // While the effect plays, more than one coin icon is active on screen.
            Assert.True(Object.FindObjectsOfType<Image>().Count(i => i.name.StartsWith("IconCoin") && i.gameObject.activeInHierarchy) > 1);
            Run(3f);
            Assert.Contains("10", Texts());
            UserData.AddExperience(250);
            PanelExperience.Instance.UpdateUI(UserData.Experience);
            Run(1f);
            // 250 experience shows as 50 of 200 toward the next level, with level 2 displayed.
            Assert.Contains("50/200", Texts());
            Assert.Contains("2", Texts());
        }

        [Fact]
        public void CrossPromoPanelShownInMenu()
        {
            Run(1f);
            // The cross-promotion thumbnail stays hidden until consent is given, then stays
            // visible after a restart.
            Assert.False(CrossPromo.Thumbnail.IsVisible);
            AppController.Instance.ShowGDPR();
            RunUntil(() => Live<GDPRController>() != null, 5f);
            Call<GDPRController>("Accept");
            Run(2f);
            Assert.True(CrossPromo.Thumbnail.IsVisible);
            Restart();
            Run(2f);
            Assert.True(CrossPromo.Thumbnail.IsVisible);
        }

        [Fact]
        public void LanguageSwitchWrapsAndMissingIdShowsId()
        {
            Example example = Scenes.Add<Example>("Example");
            Assert.Equal("English", Localization.GetCurrentLanguageName());
            // The Example component's GUI button sits near the top-left corner, and each click
            // moves to the next language.
            Engine.ClickGUI(20f, 20f);
            Run(0.1f);
            Assert.Equal("Indonesia", Localization.GetCurrentLanguageName());
            Assert.Equal("Ups!", Localization.GetText("whoops"));
            Engine.ClickGUI(20f, 20f);
            Run(0.1f);
            // A second click wraps back to English.
            Assert.Equal("English", Localization.GetCurrentLanguageName());
            // An id with no entry returns the id itself.
            Assert.Equal("no_such_id", Localization.GetText("no_such_id"));
        }

        [Fact]
        public void MobileControllerServices()
        {
            MobileController mobile = MobileController.Instance;
            mobile.ToggleMuteMusic();
            mobile.ToggleVibration();
            mobile.SetConsentEnabled(true, true);
            bool vibration = mobile.IsVibrationEnabled;
            mobile.SaveProgress();
            // Saving progress writes save.dat into the test's save folder.
            Assert.True(File.Exists(Path.Combine(saveFolder, "save.dat")));
            // A launch after consent flushes the tracker's queue while the boot scene wakes.
            Restart();
            Assert.Equal(0, Logged("Exception"));
            // Music mute and vibration both survive the restart.
            Assert.True(MobileController.Instance.IsMuted);
            Assert.Equal(vibration, MobileController.Instance.IsVibrationEnabled);

            int played = Logged("Ads: interstitial played");
            List<bool> shown = new List<bool>();
            for (int i = 0; i < 6; i++)
            {
                MobileController.Instance.ShowInterstitialAd(ok => shown.Add(ok));
            }
            // Of six requests in a row, at least one interstitial plays and not all of them do.
            Assert.InRange(Logged("Ads: interstitial played") - played, 1, 5);
            // One answer a call: true for each interstitial played.
            Assert.Equal(6, shown.Count);
            Assert.Equal(Logged("Ads: interstitial played") - played, shown.Count(ok => ok));

            // A rewarded video closed before its end answers false.
            Advertisements.playToEnd = false;
            List<bool> rewarded = new List<bool>();
            MobileController.Instance.ShowRewardedAd(ok => rewarded.Add(ok), "test");
            Assert.Equal(new[] { false }, rewarded);

            RemoteVars.Add("test_event", "start", System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60);
            RemoteVars.Add("test_event", "finish", System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);
            Assert.True(MobileController.Instance.IsRemoteEventActive("test_event"));
            // Adding the same key again replaces its value, so a finish of 0 ends the event.
            RemoteVars.Add("test_event", "finish", 0L);
            Assert.False(MobileController.Instance.IsRemoteEventActive("test_event"));

            MobileController.Instance.ScheduleNotification(System.DateTime.UtcNow.AddHours(1), "Come back", "Followers wait", 7);
            // The scheduled notification is kept under its id 7 with its title.
            Assert.Contains(UTNotifications.Manager.Instance.Scheduled, n => n.id == 7 && n.title == "Come back");
        }
    }
}
