/*
 * Connects to Google Play Billing and turns its signals into store state. After connecting, it
 * queries details for every configured in-app product and fills BonusButtonsInfo with display
 * titles. It then queries owned purchases, grants their content, acknowledges the unacknowledged
 * ones and initializes ads. Purchase starts a billing flow whose result arrives through
 * PurchasesUpdated, and RestorePurchases repeats the owned-purchase query.
 */
namespace lanraro.scripts.logic.storefactory {
    using System.Collections.Generic;
    using adsfactory;
    using autoload;
    using Godot;
    using googleplaybilling;
    using platform;

    public class GoogleStore : Store {
        private GooglePlayBilling _payment;
        
        public override void _Ready() {
            GD.Print("Initializing GoogleStore...");
            _payment = new GooglePlayBilling();

            // As a child of this store, the billing node is freed along with it.
            AddChild(_payment);
            
            // When billing is unavailable, no signal is connected and no connection starts, so no
            // product info or purchases ever arrive.
            if (_payment.IsAvailable) {
                _payment.Connect("Connected", this, nameof(OnConnected));
                _payment.Connect("Disconnected", this, nameof(OnDisconnected));
                _payment.Connect("ConnectError", this, nameof(OnConnectError));
                _payment.Connect("PurchasesUpdated", this, nameof(OnPurchasesUpdated));
                _payment.Connect("PurchaseError", this, nameof(OnPurchaseError));
                _payment.Connect("SkuDetailsQueryCompleted", this, nameof(OnSkuDetailsQueryCompleted));
                _payment.Connect("SkuDetailsQueryError", this, nameof(OnSkuDetailsQueryError));
                _payment.Connect("PurchaseAcknowledged", this, nameof(OnPurchaseAcknowledged));
                _payment.Connect("PurchaseAcknowledgementError", this, nameof(OnPurchaseAcknowledgementError));
                
                _payment.StartConnection();
            }
            else {
                GD.PrintErr(
                    "Android IAP support is not enabled. Make sure you have enabled 'Custom Build' and installed and enabled the GodotGooglePlayBilling plugin in your Android export settings! This application will not work.");
            }
        }
        
        private void OnConnected() {
            GD.Print("PurchaseManager connected");
            List<string> skuList = new List<string>();
            // Product ids come from the platform's configured in-app purchases, one per entry.
            foreach (var inApps in C.PlatformInfo.InAppPurchases) {
                skuList.Add(inApps.Value.PurchaseId);
            }
            
            _payment.QuerySkuDetails(skuList.ToArray(), PurchaseType.InApp);
            GD.Print($"Querying details for {skuList.ToArray()}");
        }
        
        private async void OnDisconnected() {
            GD.PrintErr("GodotGooglePlayBilling disconnected. Will try to reconnect in 10s...");
            // Waits ten seconds on a one-shot timer without blocking the frame, then reconnects;
            // each later disconnect schedules another attempt.
            await ToSignal(GetTree().CreateTimer(10), "timeout");
            _payment.StartConnection();
        }
        
        private void OnConnectError() {
            GD.PrintErr("PurchaseManager connect error");
        }

        private void OnPurchasesUpdated(Godot.Collections.Array arrPurchases) {
            Purchase[] purchases = GooglePlayBillingUtils.ConvertPurchaseDictionaryArray(arrPurchases);
            ProcessPurchases(purchases);
            GD.Print($"OnPurchasesUpdated: {purchases}");
        }
        
        private void OnPurchaseError(int code, string message) {
            GD.PrintErr($"Purchase error {code}: {message}");
        }
        
        private void OnSkuDetailsQueryCompleted(Godot.Collections.Array arrSkuDetails) {
            GD.Print("OnSkuDetailsQueryCompleted");
            foreach (SkuDetails skuDetails in GooglePlayBillingUtils.ConvertSkuDetailsDictionaryArray(arrSkuDetails))
            {
                // Keeps the text before the first "(", minus the character just before it,
                // uppercases it and appends the price. "Remove Ads (My Game)" priced "$0.99" gives
                // "REMOVE ADS $0.99". The title must contain "(" after at least one character.
                string title = skuDetails.Title.Substring(0, skuDetails.Title.IndexOf("(") - 1).ToUpper() + " " + skuDetails.OriginalPrice;
                var info = new BonusButtonInfo {Title = title};
                // Keyed by SKU, the same key that GiveContent later reads.
                BonusButtonsInfo.Add(skuDetails.Sku, info);
            }

            var result = _payment.QueryPurchases(PurchaseType.InApp);
            // Ads are initialized only after the owned purchases have been processed, so
            // GiveContent has already run for every owned product.
            if (result.Status == (int)BillingResponseCode.Ok) {
                ProcessPurchases(result.Purchases);
                
                //For Ads initialization
                GetParent<MonetizationManager>().Ads.Initialize();
            }
        }

        private void OnSkuDetailsQueryError(int code, string message) {
            GD.PrintErr($"SKU details query error {code}: {message}");
        }

        private void OnPurchaseAcknowledged(string purchaseToken) {
            GD.Print("Purchase acknowledged");
        }
        
        private void OnPurchaseAcknowledgementError(int code, string message) {
            GD.PrintErr($"Purchase acknowledgement error {code}: {message}");
        }

        public override void Purchase(string productId) {
            _payment.Purchase(productId);
        }

        private void ProcessPurchases(Purchase[] purchases) {
            GD.Print($"ProcessPurchases: {purchases}");
            foreach (Purchase purchase in purchases) {
                // Purchases in any other state grant nothing.
                if (purchase.PurchaseState == PurchaseState.Purchased) {
                    GiveContent(purchase.Sku);

                    // If the purchase is not acknowledged - acknowledge it
                    if (!purchase.IsAcknowledged) {
                        _payment.AcknowledgePurchase(purchase.PurchaseToken);
                    }
                }
            }

            // Emitted after every batch, even an empty one, so listeners can refresh the buttons.
            EmitSignal(nameof(ButtonsInfoReady));
        }
        
        private void GiveContent(string sku) {
            // Only "remove_ads" grants content; every other SKU is ignored.
            switch (sku) {
                case "remove_ads":
                    var ads = GetParent<MonetizationManager>().Ads;
                    GD.Print($"Giving content to: {sku}");
                    if (ads.AdsActive) {
                        ads.DestroyBanner();
                        ads.AdsActive = false;
                    }

                    Disk.Save("GameSection", "AdsEnabled", false);
                    // BonusButtonInfo is a struct, so a new value replaces the dictionary entry
                    // instead of being changed in place. Reading the title needs the SKU details
                    // query to have added this SKU first.
                    var bonus = new BonusButtonInfo {
                        Title = BonusButtonsInfo[sku].Title,
                        Purchased = true,
                        Icon = GD.Load<Texture>("res://assets/graphics/textures/bought_icon.png")
                        };
                    BonusButtonsInfo[sku] = bonus;
                    break;
            }
        }
        
        public override void RestorePurchases() {
            var result = _payment.QueryPurchases(PurchaseType.InApp);
            // Unlike the startup query, restoring does not initialize ads.
            if (result.Status == (int)BillingResponseCode.Ok) ProcessPurchases(result.Purchases);
        }
    }
}
