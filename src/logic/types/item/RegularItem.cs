/*
 * Item with no extra state: Save keeps only its type name and scene path, and Load reloads the
 * scene from that path while the usage strategy stays the regular default.
 */
using System.Collections.Generic;
using Godot;
using lanraro.scripts.logic.usagestrategy;

namespace lanraro.scripts.logic.types.item
{
  public class RegularItem : ItemBase
  {
    [Export] public override PackedScene Scene { get; set; }
    public override Node Graphics { get; set; }
    public override Dictionary<string, object> Save()
    {
      return new Dictionary<string, object>
      {
        { "Type", GetType().ToString() },
        { "Scene", Scene.ResourcePath }
      };
    }

    public override void Load(Dictionary<string, object> dictionary)
    {
      Scene = (PackedScene)ResourceLoader.Load(dictionary["Scene"] as string);
    }

    public override IUsageStrategy UsageStrategy { get; set; } = new RegularUsageStrategy();
  }
}
