/*
 * Fallback store whose purchase and restore calls do nothing.
 */
namespace lanraro.scripts.logic.storefactory {
    public class DefaultStore : Store {
        public override void Purchase(string id) {
        }
        
        public override void RestorePurchases() {
        }
    }
}
