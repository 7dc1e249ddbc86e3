/*
 * Item with a second scene for a zoomed view, used through a ZoomableUsageStrategy. Save stores
 * the type name and both scene paths. Load reloads both scenes from those paths and leaves
 * Graphics and ZoomableGraphics unset.
 */
namespace lanraro.scripts.logic.types.item {
    using System.Collections.Generic;
    using Godot;
    using usagestrategy;

    public class ZoomableItem : ItemBase {
        [Export] public override PackedScene Scene { get; set; }

        [Export] public PackedScene ZoomableScene { get; set; }

        public override Node Graphics { get; set; }

        public Node ZoomableGraphics { get; set; }

        public override IUsageStrategy UsageStrategy { get; set; } = new ZoomableUsageStrategy();

        /// <summary>
        /// Both scenes must be set, since each resource path is read.
        /// </summary>
        public override Dictionary<string, object> Save() {
            return new Dictionary<string, object> {
                { "Type", GetType().ToString() },
                { "Scene", Scene.ResourcePath },
                { "ZoomableScene", ZoomableScene.ResourcePath }
            };
        }

        public override void Load(Dictionary<string, object> dictionary) {
            Scene = ResourceLoader.Load<PackedScene>(dictionary["Scene"] as string);
            ZoomableScene = ResourceLoader.Load<PackedScene>(dictionary["ZoomableScene"] as string);
        }
    }
}
