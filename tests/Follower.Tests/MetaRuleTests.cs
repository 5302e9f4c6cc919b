/*
 * These tests check the rules that sit outside a round: shop, skin, map and event lookups, the
 * sale window of a limited bundle, and how experience turns into levels. The lookup tests boot the
 * app first so the catalogues are filled, then read and write their state through SecurePrefs. The
 * bundle-window test feeds start and finish times into RemoteVars and checks what the bundle
 * reports. The experience test needs no boot and switches a static flag between two level
 * structures, restoring it at the end.
 */
using System;
using System.Collections.Generic;
using Five;
using Xunit;

namespace Follower.Tests
{
    /// <summary>
    /// Rules around the round: the catalogues (filled by the booted app), the limited bundle's
    /// window and the player's level.
    /// </summary>
    public class MetaRuleTests : TestWorld
    {
        /// <summary>
        /// Passing false means the app does not boot by itself; the tests that need the catalogues
        /// call Boot, and the experience test never does.
        /// </summary>
        public MetaRuleTests() : base(false)
        {
        }

        [Fact]
        public void ShopLooksUpByIdAndFallsBackToTheFirstEntry()
        {
            Boot();

            Assert.Equal(5000, Shop.GetBundle("bundle.megastar").coinValue);
            // An unknown id returns the first catalogue entry rather than null, so callers always
            // get a bundle.
            Assert.Equal("bundle.influencer.new", Shop.GetBundle("no.such.bundle").id);
            Assert.Equal(8000, Shop.GetCoin("coins.5").amount);
            Assert.Equal("coins.1", Shop.GetCoin("no.such.coins").id);

            ShopBundleLimited winter = Shop.GetBundleLimited("bundle.winter2018");
            Assert.NotNull(winter);
            Assert.True(Shop.IsBundleLimited(winter));
            // GetBundleLimited returns null both for a bundle that is not limited and for an
            // unknown id.
            Assert.Null(Shop.GetBundleLimited("bundle.megastar"));
            Assert.Null(Shop.GetBundleLimited("no.such.bundle"));

            // The lists handed out are copies.
            List<ShopBundle> bundles = Shop.GetAllBundles();
            bundles.Clear();
            Shop.GetAllCoins().Clear();
            // Clearing the returned lists left the catalogue counts of 4 bundles and 5 coin packs
            // unchanged.
            Assert.Equal(4, Shop.GetAllBundles().Count);
            Assert.Equal(5, Shop.GetAllCoins().Count);
        }

        [Fact]
        public void SkinsMapsAndEventsIgnoreUnknownIdsAndKeepStateInThePrefs()
        {
            Boot();

            Assert.Equal("head_02", Skins.GetHead("head_02").id);
            Assert.Equal("head_01", Skins.GetHead("no_such_head").id);
            Assert.Equal("body_01", Skins.GetBody("no_such_body").id);

            Skins.UnlockHead("no_such_head");
            // Unlocking an unknown head writes no pref key at all.
            Assert.False(SecurePrefs.HasKey("user_head_no_such_head"));
            Assert.False(Skins.IsHeadUnlocked("head_02"));
            Skins.UnlockHead("head_02");
            Assert.True(Skins.IsHeadUnlocked("head_02"));
            Skins.EquipHead("head_02");
            // Equipping an unknown head is ignored, so head_02 stays equipped.
            Skins.EquipHead("no_such_head");
            Assert.True(Skins.IsHeadEquipped("head_02"));
            Skins.UnlockBody("body_02");
            Skins.EquipBody("body_02");
            Assert.True(Skins.IsBodyUnlocked("body_02") && Skins.IsBodyEquipped("body_02"));
            Assert.False(Skins.IsBodyEquipped("body_01"));

            // map_1's scene comes from the remote config, the others are fixed.
            List<MapItem> maps = Map.GetAllMaps();
            Assert.Equal(new[] { "Level1", "Level2", "Level3" }, maps.ConvertAll(m => m.mapSceneName));
            MapItem mall = maps[1];
            // Setting the new-map flag by hand makes map_2 count as new until it is equipped.
            SecurePrefs.SetBool("user_new_equippedmap_2", true);
            Assert.True(mall.isNewAndNotEquipped());
            Assert.False(mall.isUnlocked());
            Map.UnlockMap("map_2");
            Map.EquipMap("map_2");
            Assert.True(mall.isUnlocked());
            // Equipping map_2 cleared its new flag and saved its scene name as the one to load.
            Assert.False(mall.isNewAndNotEquipped());
            Assert.Equal("Level2", SecurePrefs.GetString("user_map_scene_name"));
            Map.UnlockMap("no_such_map");
            Map.EquipMap("no_such_map");
            Assert.False(SecurePrefs.HasKey("user_map_no_such_map"));
            // An unknown map neither creates a pref key nor replaces the saved scene name.
            Assert.Equal("Level2", SecurePrefs.GetString("user_map_scene_name"));

            Assert.True(EventController.IsEventActive("winter_2018"));
            Assert.False(EventController.IsEventActive("no_such_event"));
            EventController.GetAllEvents().Clear();
            // Clearing the returned list leaves the single event in place, so GetAllEvents also
            // hands out a copy.
            Assert.Single(EventController.GetAllEvents());
        }

        [Fact]
        public void LimitedBundleIsOnSaleOnlyBetweenItsRemoteStartAndFinish()
        {
            Boot();

            // The winter 2018 window is long past.
            ShopBundleLimited winter = Shop.GetBundleLimited("bundle.winter2018");
            Assert.True(winter.IsLimitedPromoStarted());
            Assert.True(winter.IsLimitedPromoExpired());
            // The finish time is already past, so the time left is negative.
            Assert.True(winter.GetLimitedDuration() < TimeSpan.Zero);

            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            RemoteVars.Add("rules_open", "start", now - 60);
            RemoteVars.Add("rules_open", "finish", now + 3600);
            ShopBundleLimited open = new ShopBundleLimited { id = "rules.open", remoteVarsCollection = "rules_open" };
            Assert.True(open.IsLimitedPromoStarted());
            Assert.False(open.IsLimitedPromoExpired());
            // The finish is 3600 s after now, and a few seconds may pass before the check, hence
            // the range of 3500 to 3600.
            Assert.InRange(open.GetLimitedDuration().TotalSeconds, 3500, 3600);

            RemoteVars.Add("rules_later", "start", now + 600);
            RemoteVars.Add("rules_later", "finish", now + 3600);
            // A start 600 s in the future means the promo has not begun, even though its finish is
            // later still.
            Assert.False(new ShopBundleLimited { remoteVarsCollection = "rules_later" }.IsLimitedPromoStarted());

            // Without a collection both dates are DateTime.MinValue: started and already over.
            ShopBundleLimited unnamed = new ShopBundleLimited();
            Assert.True(unnamed.IsLimitedPromoStarted());
            Assert.True(unnamed.IsLimitedPromoExpired());
        }

        [Fact]
        public void ExperienceMakesLevelsOfTwoHundredOrRollsOverUnderTheNewStructure()
        {
            // Under the default structure every 200 points is a level and experience is not
            // reduced: 450 / 200 gives level 2, with 450 still stored.
            UserData.AddExperience(450);
            Assert.Equal(2, UserData.Level);
            Assert.Equal(450L, UserData.Experience);
            Assert.Equal(200L, UserData.ExperienceRequired);

            // Clearing the prefs resets the level and experience from the first part before the
            // second structure is tried.
            SecurePrefs.Clear();
            UserData.usingNewLevelUpData = true;
            try
            {
                // Level 0 needs 200, level 1 needs 300: 550 gives level 2 with 50 carried over.
                UserData.AddExperience(550);
                Assert.Equal(2, UserData.Level);
                Assert.Equal(50L, UserData.Experience);
                Assert.Equal(400L, UserData.ExperienceRequired);
                // 50 + 349 = 399 is still below the 400 needed, so the level stays 2.
                UserData.AddExperience(349);
                Assert.Equal(2, UserData.Level);
                UserData.AddExperience(1);
                Assert.Equal(3, UserData.Level);
                Assert.Equal(0L, UserData.Experience);
            }
            finally
            {
                // The flag is static, so it is reset here even if an assertion fails, which keeps
                // the other tests on the default structure.
                UserData.usingNewLevelUpData = false;
            }
        }
    }
}
