/*
 * Button that buys the in-app purchase named by IapName and shows that purchase's title and owned
 * state from the store. The purchase ID is looked up in C.PlatformInfo.InAppPurchases and bound to
 * the store's Purchase call on press.
 */
using Godot;
using System.Collections.Generic;
using lanraro.scripts.autoload;
using C = lanraro.scripts.autoload.C;

namespace lanraro.scripts.fragments
{
    public class BonusButton : ButtonWithSound
    {
        [Export(PropertyHint.PlaceholderText, "IAP from gameconf.json.")]
        public string IapName { get; set; } = string.Empty;

        public override void _Ready()
        {
            // An IapName missing from the configuration stops the node with an exception.
            if (!C.PlatformInfo.InAppPurchases.ContainsKey(IapName))
                throw new KeyNotFoundException($"{IapName} matches no key in {C.PlatformInfo.InAppPurchases}");

            var mm = GetNode<MonetizationManager>(C.MoneyPath);

            Connect("pressed", mm.Store, nameof(mm.Store.Purchase),
                new Godot.Collections.Array {C.PlatformInfo.InAppPurchases[IapName].PurchaseId});

            // Applied once now, and again whenever the store emits ButtonsInfoReady, with the
            // manager bound as the argument.
            SetButtonsInfo(mm);

            mm.Store.Connect(nameof(logic.storefactory.Store.ButtonsInfoReady), this, nameof(SetButtonsInfo),
                new Godot.Collections.Array {mm});
        }

        private void SetButtonsInfo(MonetizationManager mm)
        {
            if (!mm.Store.BonusButtonsInfo.ContainsKey(C.PlatformInfo.InAppPurchases[IapName].PurchaseId)) return;

            var buttonInfo = mm.Store.BonusButtonsInfo[C.PlatformInfo.InAppPurchases[IapName].PurchaseId];
            // Only the placeholder text "..." is replaced by the store title.
            if (Text == "...") Text = buttonInfo.Title;

            if (buttonInfo.Purchased)
            {
                // A purchased button with empty text is hidden; in every purchased case it takes
                // the store icon and is disabled.
                if (Text == "") Visible = false;
                Icon = buttonInfo.Icon;
                Disabled = true;
            }
        }
    }
}
