/*
 * AdsCreator chooses an Ads implementation from the store name in C.BaseInfo: GoogleAds for the
 * Google store, AppleAds for Apple and DefaultAds for any other store. Ads is the shared node
 * base. It holds the plugin object, the active and rewarded-loaded flags and a pending walkthrough
 * link. It declares the load and show calls, plus one handler for each AdMob signal, named in
 * Godot's _on_Node_signal style, so callers can use any store's ads through this one type.
 */
using Godot;
using lanraro.scripts.autoload;

namespace lanraro.scripts.logic.adsfactory
{
    public static class AdsCreator
    {
        public static Ads Create() {
            switch (C.BaseInfo.StoreName)
            {
                case StoreName.Google:
                    return new GoogleAds();
                case StoreName.Apple:
                    return new AppleAds();
                default:
                    return new DefaultAds();
            }
        }
    }
    
    public abstract class Ads : Node
    {
        /// <summary>
        /// An empty string means no link is pending; GoogleAds sets it in ShowRewarded and clears
        /// it after opening it.
        /// </summary>
        public string WalkthroughLink = "";
        /// <summary>
        /// Godot.Object, not System.Object; it stays null until an implementation fetches the
        /// plugin singleton.
        /// </summary>
        public Object AdmobSingleton { get; set; }

        public bool AdsActive { get; set; }

        /// <summary>
        /// In GoogleAds this is true from the loaded callback until the ad closes or fails to show,
        /// and it blocks repeat load requests.
        /// </summary>
        public bool RewardedAdLoaded { get; set; }

        public abstract void Initialize();

        public abstract void LoadBanner();

        public abstract void DestroyBanner();

        public abstract void LoadRewarded();

        /// <summary>
        /// The link is optional, so callers that only want an ad can leave it out.
        /// </summary>
        public abstract void ShowRewarded(string link = "");

        public abstract void _on_AdMob_initialization_complete(int status, string adapterName);
        
        public abstract void _on_AdMob_banner_loaded();

        public abstract void _on_AdMob_banner_destroyed();

        public abstract void _on_AdMob_banner_failed_to_load();

        public abstract void _on_AdMob_banner_opened();

        public abstract void _on_AdMob_banner_left_application();

        public abstract void _on_AdMob_banner_clicked();

        public abstract void _on_AdMob_banner_closed();

        public abstract void _on_AdMob_rewarded_ad_loaded();

        public abstract void _on_AdMob_rewarded_ad_opened();

        public abstract void _on_AdMob_rewarded_ad_closed();

        public abstract void _on_AdMob_rewarded_ad_failed_to_load();

        public abstract void _on_AdMob_user_earned_rewarded(string currency, int amount);

        public abstract void _on_AdMob_rewarded_ad_failed_to_show(int errorCode);

        public abstract void OpenWalkthrough();

        public abstract void _on_AdMob_consent_form_dismissed();

        public abstract void _on_AdMob_consent_status_changed(string consentStatusMessage);

        public abstract void _on_AdMob_consent_form_load_failure(int errorCode, string errorMessage);

        public abstract void _on_AdMob_consent_info_update_success(string message);
        
        public abstract void _on_AdMob_consent_info_update_failure(int errorCode, string errorMessage);
    }
}
