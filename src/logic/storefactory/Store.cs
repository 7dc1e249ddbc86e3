/*
 * Base for the platform stores: a Control with purchase and restore calls, a ButtonsInfoReady
 * signal, and bonus button data keyed by product id.
 */
namespace lanraro.scripts.logic.storefactory {
    using System.Collections.Generic;
    using Godot;

    public abstract class Store : Control {
        [Signal]
        public delegate void ButtonsInfoReady();

        public abstract void Purchase(string productId);

        public abstract void RestorePurchases();

        public Dictionary<string, BonusButtonInfo> BonusButtonsInfo { get; set; } =
            new Dictionary<string, BonusButtonInfo>();   
    }
}
