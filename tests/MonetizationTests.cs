/*
 * Checks the ads and store layers through the MonetizationManager node found at C.MoneyPath and
 * through the billing and AdMob singletons. Start is called several times in one test, and Disk
 * values persist between those calls. That is how first-run seeding, stored consent and a stored
 * AdsEnabled flag are tested. Rewarded-ad callbacks only arrive after Boot.RunFrames, which is why
 * tests check the output before and after running frames. Store tests switch C.BaseInfo.StoreName
 * and check which ads and store types the creators return. Purchases are tested through billing
 * marked as owned.
 */
using Godot;
using lanraro.Host;
using lanraro.scripts.autoload;
using lanraro.scripts.fragments;
using lanraro.scripts.logic;
using lanraro.scripts.logic.adsfactory;
using lanraro.scripts.logic.storefactory;
using Xunit;

namespace lanraro.Tests
{
    public class MonetizationTests : GameTest
    {
        private const string Link = "https://example.com/walkthrough";
        private const string RemoveAds = "BonusPage/RemoveAdsButton";

        /// <summary>
        /// Looked up on each access, because Start rebuilds the tree and the manager with it.
        /// </summary>
        private Ads Ads => Tree.Root.GetNode<MonetizationManager>(C.MoneyPath).Ads;

        [Fact]
        public void TheFirstRunSeedsAdsAndAsksConsentThenTheStoredValuesWin()
        {
            // The first Start seeds AdsEnabled from the platform default, obtains and stores
            // consent, loads a banner and loads a rewarded ad.
            var first = PrintedBy(() => Start());
            Assert.Equal(C.PlatformInfo.AdsInitiallyEnabled, Disk.Retrieve(C.GameSection, C.AdsEnabled));
            Assert.Contains("User consent obtained.", first);
            Assert.Contains("_on_AdMob_banner_loaded", first);
            Assert.True(Ads.RewardedAdLoaded);
            Assert.Equal(true, Disk.Retrieve(C.GameSection, C.UserConsentObtained));

            // Once consent is stored, a later Start does not ask again but still loads the banner.
            var second = PrintedBy(() => Start());
            Assert.DoesNotContain("User consent obtained.", second);
            Assert.Contains("_on_AdMob_banner_loaded", second);

            // A stored false for AdsEnabled overrides the default: no banner loads and ads are
            // inactive.
            Disk.Save(C.GameSection, C.AdsEnabled, false);
            Assert.DoesNotContain("_on_AdMob_banner_loaded", PrintedBy(() => Start()));
            Assert.False(Ads.AdsActive);
        }

        [Fact]
        public void AShownRewardedAdOpensTheLinkOnceItClosesOrAtOnceWithoutAnAd()
        {
            Start();
            // An ad is already loaded after Start, so this load prints nothing.
            Assert.DoesNotContain("Loading rewarded ad", PrintedBy(() => Ads.LoadRewarded()));
            var shown = PrintedBy(() =>
            {
                Ads.ShowRewarded(Link);
                // The link is not opened while the ad is up. It opens only once the closed
                // callback runs during the frames.
                Assert.DoesNotContain(Link, Output.ToString());
                Boot.RunFrames(Tree);
            });
            Assert.Contains("_on_AdMob_rewarded_ad_closed", shown);
            // Two pieces from Split means the link was opened exactly once.
            Assert.Equal(2, shown.Split("[shell_open] " + Link).Length);

            ((AdMob) Engine.GetSingleton("AdMob")).ExpireRewarded();
            // With the rewarded ad expired, showing it fails. The link opens anyway and a new ad
            // is loaded, so RewardedAdLoaded is true again afterwards.
            var failed = PrintedBy(() =>
            {
                Ads.ShowRewarded(Link);
                Boot.RunFrames(Tree);
            });
            Assert.Contains("[shell_open] " + Link, failed);
            Assert.Contains("Loading rewarded ad", failed);
            Assert.True(Ads.RewardedAdLoaded);

            // When no ad is loaded, or when ads are inactive even with one loaded, ShowRewarded
            // opens the link at once without running any frames.
            Ads.RewardedAdLoaded = false;
            Assert.Contains("[shell_open] " + Link, PrintedBy(() => Ads.ShowRewarded(Link)));
            Ads.AdsActive = false;
            Ads.RewardedAdLoaded = true;
            Assert.Contains("[shell_open] " + Link, PrintedBy(() => Ads.ShowRewarded(Link)));
        }

        [Fact]
        public void EachStoreNameGetsItsAdsAndStoreAndOnlyTheAppleStoreReports()
        {
            Start();
            var info = C.BaseInfo;
            foreach (var (store, ads, shop) in new[]
                     {
                         (StoreName.Google, typeof(GoogleAds), typeof(GoogleStore)),
                         (StoreName.Apple, typeof(AppleAds), typeof(AppleStore)),
                         (StoreName.Amazon, typeof(DefaultAds), typeof(DefaultStore))
                     })
            {
                // The changed info is assigned back to C.BaseInfo before each call, so both
                // creators see the store being tested.
                info.StoreName = store;
                C.BaseInfo = info;
                Assert.IsType(ads, AdsCreator.Create());
                Assert.IsType(shop, StoreCreator.Create());
            }

            info.StoreName = StoreName.Apple;
            C.BaseInfo = info;
            Assert.Contains("Purchasing remove_ads from Apple", PrintedBy(() => new AppleStore().Purchase("remove_ads")));
            Assert.Contains("Restoring purchases in Apple", PrintedBy(() => new AppleStore().RestorePurchases()));
            // DefaultStore's purchase and restore and AppleAds' rewarded ad print nothing at all.
            Assert.Empty(PrintedBy(() =>
            {
                new DefaultStore().Purchase("remove_ads");
                new DefaultStore().RestorePurchases();
                new AppleAds().ShowRewarded(Link);
            }));
        }

        [Fact]
        public void ProductDetailsTitleOnlyADotsButtonAndAnUnpaidPurchaseGivesNothing()
        {
            Start();
            Load(C.PlatformInfo.MainMenuPath, navToBonus: true);
            // The remove-ads button's text comes from the product details. A BonusButton that
            // already has text keeps it.
            Assert.Equal("REMOVE ADS $1.99", Node<Button>(RemoveAds).Text);
            var captioned = new BonusButton {IapName = "RemoveAds", Text = "NO ADS"};
            Node<Node>("BonusPage").AddChild(captioned);
            Assert.Equal("NO ADS", captioned.Text);

            // An unpaid purchase prints error 1 and leaves ads enabled and the button usable.
            Assert.Contains("Purchase error 1", PrintedBy(() => Tap(RemoveAds)));
            Assert.Equal(true, Disk.Retrieve(C.GameSection, C.AdsEnabled));
            Assert.False(Node<Button>(RemoveAds).Disabled);
        }

        [Fact]
        public void AnOwnedRemoveAdsIsAcknowledgedTurnsAdsOffAndGreysItsButton()
        {
            // Ownership is marked before Start, so it is picked up during startup and the purchase
            // is acknowledged there.
            var billing = new GodotGooglePlayBilling(Boot.Products);
            billing.MarkOwned("remove_ads");
            Start(billing);
            Load(C.PlatformInfo.MainMenuPath, navToBonus: true);
            Assert.True(billing.IsAcknowledged("remove_ads"));
            Assert.Equal(false, Disk.Retrieve(C.GameSection, C.AdsEnabled));
            Assert.False(Ads.AdsActive);
            var button = Node<Button>(RemoveAds);
            Assert.True(button.Disabled);
            // The owned product's button is disabled and shows the bought texture.
            Assert.Equal("res://assets/graphics/textures/bought_icon.png", button.Icon.ResourcePath);

            // A BonusButton without text for an owned product is hidden.
            var uncaptioned = new BonusButton {IapName = "RemoveAds"};
            Node<Node>("BonusPage").AddChild(uncaptioned);
            Assert.False(uncaptioned.Visible);
        }

        [Fact]
        public void RestorePurchasesGivesTheContentOfWhatIsOwned()
        {
            Start();
            Load(C.PlatformInfo.MainMenuPath, navToBonus: true);
            ((GodotGooglePlayBilling) Engine.GetSingleton("GodotGooglePlayBilling")).MarkOwned("remove_ads");
            // Ownership is marked after the page is shown, so only the restore tap grants the
            // content. It destroys the banner, stores ads as disabled and disables the button.
            Assert.Contains("_on_AdMob_banner_destroyed", PrintedBy(() => Tap("BonusPage/RestorePurchasesButton")));
            Assert.Equal(false, Disk.Retrieve(C.GameSection, C.AdsEnabled));
            Assert.True(Node<Button>(RemoveAds).Disabled);
        }
    }
}
