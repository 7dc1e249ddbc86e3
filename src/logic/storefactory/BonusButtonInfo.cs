/*
 * Display data for one purchasable bonus button: its title, its icon and whether it is owned.
 */
namespace lanraro.scripts.logic.storefactory {
    using Godot;

    public struct BonusButtonInfo {
        public string Title { get; set; }

        public Texture Icon { get; set; }

        public bool Purchased { get; set; }
    }
}
