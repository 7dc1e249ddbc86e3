/*
 * Serves every store other than Google and Apple with an Ads implementation whose methods all have
 * empty bodies, so ad calls and AdMob callbacks become no-ops.
 */
namespace lanraro.scripts.logic.adsfactory
{
    /// <summary>
    /// No member here sets AdsActive, RewardedAdLoaded or AdmobSingleton; they keep their defaults
    /// unless other code assigns them.
    /// </summary>
    public class DefaultAds : Ads
    {
        public override void DestroyBanner()
        {
        }

        /// <summary>
        /// Leaves the stored AdsEnabled key untouched and looks up no AdMob singleton.
        /// </summary>
        public override void Initialize()
        {
        }

        public override void LoadBanner()
        {
        }

        /// <summary>
        /// LevelManager calls this when each level enters the tree; for these stores it has no
        /// effect.
        /// </summary>
        public override void LoadRewarded()
        {
        }

        /// <summary>
        /// Opens nothing, so any WalkthroughLink set elsewhere stays pending.
        /// </summary>
        public override void OpenWalkthrough()
        {
        }

        /// <summary>
        /// The link argument is dropped without being stored, so no walkthrough opens as a
        /// fallback.
        /// </summary>
        public override void ShowRewarded(string link = "")
        {
        }

        public override void _on_AdMob_banner_clicked()
        {
        }

        public override void _on_AdMob_banner_closed()
        {
        }

        public override void _on_AdMob_banner_destroyed()
        {
        }

        public override void _on_AdMob_banner_failed_to_load()
        {
        }

        public override void _on_AdMob_banner_left_application()
        {
        }

        public override void _on_AdMob_banner_loaded()
        {
        }

        public override void _on_AdMob_banner_opened()
        {
        }

        public override void _on_AdMob_consent_form_dismissed()
        {
        }

        public override void _on_AdMob_consent_form_load_failure(int errorCode, string errorMessage)
        {
        }

        public override void _on_AdMob_consent_info_update_failure(int errorCode, string errorMessage)
        {
        }

        public override void _on_AdMob_consent_info_update_success(string message)
        {
        }

        public override void _on_AdMob_consent_status_changed(string consentStatusMessage)
        {
        }

        /// <summary>
        /// No initialize call is ever made here, so nothing in this class asks for consent or loads
        /// banners and rewarded ads.
        /// </summary>
        public override void _on_AdMob_initialization_complete(int status, string adapterName)
        {
        }

        public override void _on_AdMob_rewarded_ad_closed()
        {
        }

        public override void _on_AdMob_rewarded_ad_failed_to_load()
        {
        }

        public override void _on_AdMob_rewarded_ad_failed_to_show(int errorCode)
        {
        }

        public override void _on_AdMob_rewarded_ad_loaded()
        {
        }

        public override void _on_AdMob_rewarded_ad_opened()
        {
        }

        public override void _on_AdMob_user_earned_rewarded(string currency, int amount)
        {
        }
    }
}
