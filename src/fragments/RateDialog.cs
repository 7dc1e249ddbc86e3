/*
 * Rating prompt that pops up as soon as it is ready and frees itself when closed. Rate now opens
 * the store page from the platform configuration. Maybe later hides the dialog, and its popup_hide
 * handler then disconnects the signals and queues the node for deletion.
 */
using Godot;
using C = lanraro.scripts.autoload.C;

namespace lanraro.scripts.fragments
{
    public class RateDialog : WindowDialog
    {
        private ButtonWithSound rateNow, maybeLater;

        public override void _Ready()
        {
            rateNow = GetNode<ButtonWithSound>("Container/VBox/RateNow");
            maybeLater = GetNode<ButtonWithSound>("Container/VBox/MaybeLater");

            Connect("popup_hide", this, nameof(CloseRatingMenu));
            rateNow.Connect("pressed", this, nameof(OpenRatingUrl));
            maybeLater.Connect("pressed", this, "hide");

            Popup_();
        }

        private void OpenRatingUrl()
        {
            // Closing first disconnects popup_hide, so the cleanup does not run a second time.
            CloseRatingMenu();
            OS.ShellOpen(C.PlatformInfo.StoreUrl);
        }

        private void CloseRatingMenu()
        {
            Disconnect("popup_hide", this, nameof(CloseRatingMenu));
            rateNow.Disconnect("pressed", this, nameof(OpenRatingUrl));
            maybeLater.Disconnect("pressed", this, "hide");
            QueueFree();
        }

    }
}
