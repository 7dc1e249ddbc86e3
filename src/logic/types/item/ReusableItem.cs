/*
 * Item type carrying LongUsage and IsKeptAfterUsage flags and a ReusableUsageStrategy, which
 * carries out its use. Save writes the type name, the scene path and both flags, and Load reads
 * the same keys back.
 */
namespace lanraro.scripts.logic.types.item {
    using System.Collections.Generic;
    using Godot;
    using usagestrategy;

    public class ReusableItem : ItemBase {
        [Export] public override PackedScene Scene { get; set; }

        [Export] public bool LongUsage { get; set; }

        [Export] public bool IsKeptAfterUsage { get; set; }

        public override Node Graphics { get; set; }

        public override IUsageStrategy UsageStrategy { get; set; } = new ReusableUsageStrategy();

        /// <summary>
        /// Scene must be set, since its resource path is read.
        /// </summary>
        public override Dictionary<string, object> Save() {
            return new Dictionary<string, object> {
                { "Type", GetType().ToString() },
                { "Scene", Scene.ResourcePath },
                { "LongUsage", LongUsage },
                { "IsKeptAfterUsage", IsKeptAfterUsage },
            };
        }

        /// <summary>
        /// Graphics is not restored and UsageStrategy keeps its default. The flag casts need bool
        /// values under these keys.
        /// </summary>
        public override void Load(Dictionary<string, object> dictionary) {
            Scene = ResourceLoader.Load<PackedScene>(dictionary["Scene"] as string);
            LongUsage = (bool) dictionary["LongUsage"];
            IsKeptAfterUsage = (bool) dictionary["IsKeptAfterUsage"];
        }
    }
}
