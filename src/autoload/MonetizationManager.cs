/*
 * Autoload found at C.MoneyPath that builds the store and ads objects when ready; only the store
 * is added as a child node.
 */
using Godot;
using lanraro.scripts.logic.adsfactory;
using lanraro.scripts.logic.storefactory;

namespace lanraro.scripts.autoload
{
    public class MonetizationManager : Control
    {
        public Store Store { get; set; }
        public Ads Ads { get; set; }

        public override void _Ready()
        {
            Ads = AdsCreator.Create();
            Store = StoreCreator.Create();
            AddChild(Store);
        }
    }
}
