/*
 * Drives the AdMob plugin for the Google store. Initialize reads the stored AdsEnabled flag,
 * creating it if it is missing, and initializes the plugin when ads are enabled and the singleton
 * exists. When initialization completes, ads either load at once or, if consent was never stored,
 * consent is requested and the consent handlers load them later. RewardedAdLoaded tracks one
 * pending rewarded ad. The link given to ShowRewarded opens once the ad closes, fails to show or
 * fails to load, or opens at once when no ad is ready. Every plugin call goes through
 * CallDeferred, so it runs at idle time rather than immediately.
 */
using Godot;
using lanraro.scripts.autoload;

namespace lanraro.scripts.logic.adsfactory
{
    public class GoogleAds : Ads
    {
        public override void Initialize()
        {
            // These are passed to initialize: child-directed treatment on, personalized ads off.
            const bool isForChildDirectedTreatment = true, isPersonalizedAds = false;

            // On the first run the platform default is stored, so the bool cast below always finds
            // a saved value.
            if (!Disk.HasSectionKey("GameSection", "AdsEnabled"))
            {
                GD.Print("Key AdsEnabled not found, creating one...");
                Disk.Save("GameSection", "AdsEnabled", C.PlatformInfo.AdsInitiallyEnabled);
            }

            // Both conditions are needed: without the AdMob singleton, ads stay off whatever the
            // saved setting says.
            AdsActive = Engine.HasSingleton("AdMob") && (bool)Disk.Retrieve("GameSection", "AdsEnabled");
            GD.Print($"Ads are enabled: {AdsActive}");

            if (!AdsActive) return;

            AdmobSingleton = Engine.GetSingleton("AdMob");
            // Passes this node's instance id along with the flags.
            AdmobSingleton.CallDeferred("initialize", false, "G", isForChildDirectedTreatment,
                isPersonalizedAds, GetInstanceId());
        }

        public override void LoadBanner()
        {
            if (!(AdsActive && AdmobSingleton != null)) return;

            AdmobSingleton.CallDeferred("load_banner", C.PlatformInfo.AdmobBannerId, 0, "");
            GD.Print("Loading banner...");
        }

        public override void DestroyBanner()
        {
            if (AdsActive && AdmobSingleton != null) AdmobSingleton.CallDeferred("destroy_banner");
        }

        public override void LoadRewarded()
        {
            // Skipping while an ad is already loaded avoids asking for a second one; the flag is
            // cleared again after close or show failure.
            if (RewardedAdLoaded || !(AdsActive && AdmobSingleton != null)) return;

            AdmobSingleton.CallDeferred("load_rewarded", C.PlatformInfo.AdmobRewardedId);
            GD.Print("Loading rewarded ad...");
        }

        public override void ShowRewarded(string link = "")
        {
            // The link is stored first, so it replaces any pending link, and an empty argument
            // clears one.
            WalkthroughLink = link;
            if (RewardedAdLoaded && AdsActive && AdmobSingleton != null)
                AdmobSingleton.CallDeferred("show_rewarded");
            else if (link != "") OpenWalkthrough();
        }

        public override void _on_AdMob_consent_form_dismissed()
        {
            GD.Print("_on_AdMob_consent_form_dismissed.");
        }

        public override void _on_AdMob_consent_status_changed(string consentStatusMessage)
        {
            GD.Print(consentStatusMessage);

            // Only a message containing this exact phrase counts. Storing the flag lets the next
            // launch skip the consent request and load ads directly.
            if (!consentStatusMessage.Contains("User consent obtained.")) return;
            
            LoadBanner();
            LoadRewarded();
            Disk.Save("GameSection", "UserConsentObtained", true);
        }

        public override void _on_AdMob_consent_form_load_failure(int errorCode, string errorMessage)
        {
            GD.Print(
                $"_on_AdMob_consent_form_load_failure. Error code is {errorCode} and error message is {errorMessage}.");
        }

        public override void _on_AdMob_consent_info_update_success(string message)
        {
            GD.Print("_on_AdMob_consent_info_update_success: " + message + ".");
            
            // With no form to show, ads load, but no consent flag is stored, so the consent check
            // runs again on the next launch.
            if (!message.Contains("Consent Form not Available")) return;
            
            LoadBanner();
            LoadRewarded();
            
        }

        public override void _on_AdMob_consent_info_update_failure(int errorCode, string errorMessage)
        {
            GD.Print(
                $"_on_AdMob_consent_info_update_failure. Error code is {errorCode} and error message is {errorMessage}.");
        }

        public override void _on_AdMob_initialization_complete(int status, string adapterName)
        {
            // Completion reports from other adapters are ignored.
            if (adapterName != "GADMobileAds") return;

            GD.Print($"_on_AdMob_initialization_complete with status {status}, ask consent if needed...");

            object consentObtained = Disk.Retrieve("GameSection", "UserConsentObtained");

            // Without a stored consent, loading waits for the consent-status or consent-info
            // handlers.
            if (!(bool)consentObtained)
            {
                AdmobSingleton.CallDeferred("request_user_consent");
                return;
            }
            
            LoadBanner();
            LoadRewarded();
            
        }

        public override void _on_AdMob_banner_loaded()
        {
            GD.Print("_on_AdMob_banner_loaded");
        }

        public override void _on_AdMob_banner_destroyed()
        {
            GD.Print("_on_AdMob_banner_destroyed");
        }

        public override void _on_AdMob_banner_failed_to_load()
        {
            GD.Print("_on_AdMob_banner_failed_to_load");
        }

        public override void _on_AdMob_banner_opened()
        {
            GD.Print("_on_AdMob_banner_opened");
        }

        public override void _on_AdMob_banner_clicked()
        {
            GD.Print("_on_AdMob_banner_clicked");
        }

        public override void _on_AdMob_banner_left_application()
        {
            GD.Print("_on_AdMob_banner_left_application");
        }

        public override void _on_AdMob_banner_closed()
        {
            GD.Print("_on_AdMob_banner_closed");
        }

        public override void _on_AdMob_rewarded_ad_loaded()
        {
            GD.Print("_on_AdMob_rewarded_ad_loaded");
            // From here on ShowRewarded shows the ad instead of falling back to the walkthrough.
            RewardedAdLoaded = true;
        }

        public override void _on_AdMob_rewarded_ad_opened()
        {
            GD.Print("_on_AdMob_rewarded_ad_opened");
        }

        public override void _on_AdMob_rewarded_ad_closed()
        {
            GD.Print("_on_AdMob_rewarded_ad_closed");
            // This must be cleared before LoadRewarded, or that call would return early and no
            // next ad would be requested.
            RewardedAdLoaded = false;
            LoadRewarded();
            OpenWalkthrough();
        }

        public override void _on_AdMob_rewarded_ad_failed_to_load()
        {
            GD.Print("_on_AdMob_rewarded_ad_failed_to_load");
            // No new load is requested here; RewardedAdLoaded stays false until a later
            // LoadRewarded call succeeds.
            OpenWalkthrough();
        }

        public override void _on_AdMob_user_earned_rewarded(string currency, int amount)
        {
            GD.Print("_on_AdMob_user_earned_rewarded", currency, amount);
        }

        public override void _on_AdMob_rewarded_ad_failed_to_show(int errorCode)
        {
            GD.Print("_on_AdMob_rewarded_ad_failed_to_show", errorCode);
            // As when the ad closes: a new ad is asked for and the walkthrough link opens.
            RewardedAdLoaded = false;
            LoadRewarded();
            OpenWalkthrough();
        }

        public override void OpenWalkthrough()
        {
            if (WalkthroughLink == "") return;

            OS.ShellOpen(WalkthroughLink);
            // Clearing after opening means a later callback, such as close after a failure, does
            // not open the same link twice.
            WalkthroughLink = "";
        }
    }
}
