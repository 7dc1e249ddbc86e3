/*
 * Apple store whose purchase and restore calls only log the product and the store name; no
 * purchase is made.
 */
namespace lanraro.scripts.logic.storefactory {
    using autoload;
    using Godot;

    public class AppleStore : Store {
        public override void Purchase(string id) {
            GD.Print($"Purchasing {id} from {C.BaseInfo.StoreName}...");
        }
        
        public override void RestorePurchases() {
            GD.Print($"Restoring purchases in {C.BaseInfo.StoreName}...");
        }
    }
}
