/*
 * A button that asks the monetization manager's store to restore purchases when pressed.
 */
namespace lanraro.scripts.fragments {
    using Godot;
    using autoload;

    public class RestorePurchasesButton : ButtonWithSound {
        public override void _Ready() {
            var manager = GetNode<MonetizationManager>("/root/MonetizationManager");
            // The method is connected by name, so the store must exist before this button is
            // ready.
            Connect("pressed", manager.Store, "RestorePurchases");
        }
    }
}
