/*
 * Per-platform settings read through C.PlatformInfo. GoogleAds takes the AdMob ids and
 * AdsInitiallyEnabled from here, and LevelManager takes the menu, ending and in-game menu paths
 * and the rewarded-ad level list.
 */
using lanraro.scripts.logic;
using System.Collections.Generic;

namespace lanraro.scripts.platform
{
    public struct PlatformInfo
    {
        public string AdmobBannerId { get; set; }
        public string AdmobRewardedId { get; set; }
        /// <summary>
        /// These are the numbers of the levels being entered: LevelManager checks the current level
        /// number plus one.
        /// </summary>
        public int[] ShowRewardedAdsInLevels { get; set; }
        public Level[] InitialLevels { get; set; }
        public string XmlLink1 { get; set; }
        public string XmlLink2 { get; set; }
        public string XmlFeatLink { get; set; }
        public string StoreUrl { get; set; }
        public bool AdsInitiallyEnabled { get; set; }
        public string HomePagePath { get; set; }
        public string BonusPagePath { get; set; }
        public string EndingPagePath { get; set; }
        public string InGameMenuPath { get; set; }
        public string LevelSelectPagePath { get; set; }
        public string MainMenuPath { get; set; }
        /// <summary>
        /// Keyed by string; each value describes what that purchase unlocks.
        /// </summary>
        public Dictionary<string, InAppPurchase> InAppPurchases { get; set; }
    }
}
