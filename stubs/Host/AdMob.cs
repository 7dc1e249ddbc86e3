// Stand-in for the Android AdMob plugin (engine singleton "AdMob"): no ad service and no ad is shown.
// It answers, a frame later as the real plugin answers asynchronously, through the _on_AdMob_* methods
// of the object whose instance id initialize got.
using Godot;

namespace lanraro.Host
{
    public class AdMob : Object
    {
        private ulong _listenerId;
        private bool _rewardedLoaded;

        public void initialize(bool isReal, string maxAdContentRating, bool isForChildDirectedTreatment,
            bool isPersonalized, ulong instanceId)
        {
            _listenerId = instanceId;
            Answer("_on_AdMob_initialization_complete", 0, "GADMobileAds");
        }

        public void request_user_consent() => Answer("_on_AdMob_consent_status_changed", "User consent obtained.");

        public void load_banner(string adUnitId, int position, string size) => Answer("_on_AdMob_banner_loaded");

        public void destroy_banner() => Answer("_on_AdMob_banner_destroyed");

        public void load_rewarded(string adUnitId)
        {
            _rewardedLoaded = true;
            Answer("_on_AdMob_rewarded_ad_loaded");
        }

        public void show_rewarded()
        {
            if (!_rewardedLoaded)
            {
                Answer("_on_AdMob_rewarded_ad_failed_to_show", 0);
                return;
            }

            _rewardedLoaded = false;
            Answer("_on_AdMob_rewarded_ad_opened");
            Answer("_on_AdMob_user_earned_rewarded", "reward", 1);
            Answer("_on_AdMob_rewarded_ad_closed");
        }

        /// <summary>
        /// A test's own call: the loaded rewarded ad expires, so showing it fails.
        /// </summary>
        public void ExpireRewarded() => _rewardedLoaded = false;

        private async void Answer(string method, params object[] args)
        {
            await ToSignal(Engine.GetMainLoop(), "idle_frame");
            GD.InstanceFromId(_listenerId)?.Call(method, args);
        }
    }
}
