// Stand-in for the Android plugin GodotGooglePlayBilling (engine singleton of that name): no store and
// no payment. It answers unpaid: queryPurchases gives no purchase and a purchase ends in
// purchase_error (user cancelled); only a test's own call to MarkOwned makes a product owned. Its
// signals come a frame later, as the real plugin's do.
using System.Collections.Generic;
using System.Linq;
using Godot;
using Godot.Collections;

namespace lanraro.Host
{
    public class GodotGooglePlayBilling : Object
    {
        private const int UserCanceled = 1, ItemUnavailable = 4, ItemNotOwned = 8;
        private readonly IDictionary<string, (string Title, string Price)> _products;
        private readonly System.Collections.Generic.Dictionary<string, bool> _owned =
            new System.Collections.Generic.Dictionary<string, bool>();

        /// <param name="products">Each product id with its title and price.</param>
        public GodotGooglePlayBilling(IDictionary<string, (string Title, string Price)> products) => _products = products;

        /// <summary>
        /// For a test only: the product counts as bought elsewhere and not yet acknowledged.
        /// </summary>
        public void MarkOwned(string sku) => _owned[sku] = false;

        public bool IsAcknowledged(string sku) => _owned.TryGetValue(sku, out var acknowledged) && acknowledged;

        public void startConnection() => Later("connected");

        public void querySkuDetails(string[] skus, string type) =>
            Later("sku_details_query_completed", new Array(skus.Where(_products.ContainsKey).Select(sku =>
                (object) new Dictionary
                {
                    ["sku"] = sku, ["title"] = _products[sku].Title, ["price"] = _products[sku].Price,
                    ["original_price"] = _products[sku].Price, ["type"] = type
                })));

        public Dictionary queryPurchases(string type) => new Dictionary
        {
            ["status"] = 0,
            ["purchases"] = new Array(_owned.Select(p => (object) new Dictionary
            {
                ["sku"] = p.Key, ["purchase_state"] = 1, ["is_acknowledged"] = p.Value, ["purchase_token"] = "token-" + p.Key
            }))
        };

        public Dictionary purchase(string sku)
        {
            if (!_products.ContainsKey(sku))
                return new Dictionary {["status"] = 1, ["response_code"] = ItemUnavailable, ["debug_message"] = "Unknown product."};
            Later("purchase_error", UserCanceled, "User canceled the purchase.");
            return new Dictionary {["status"] = 0};
        }

        public void acknowledgePurchase(string purchaseToken)
        {
            var sku = purchaseToken.Substring("token-".Length);
            if (!_owned.ContainsKey(sku))
            {
                Later("purchase_acknowledgement_error", ItemNotOwned, "Item not owned.", purchaseToken);
                return;
            }

            _owned[sku] = true;
            Later("purchase_acknowledged", purchaseToken);
        }

        private async void Later(string signal, params object[] args)
        {
            await ToSignal(Engine.GetMainLoop(), "idle_frame");
            EmitSignal(signal, args);
        }
    }
}
