/*
 * Every item type supplies a scene, a graphics node, the strategy run when it is used, and Save
 * and Load to a dictionary.
 */
using System.Collections.Generic;
using Godot;
using lanraro.scripts.logic.usagestrategy;

namespace lanraro.scripts.logic.types.item
{
  public abstract class ItemBase : Resource, IPersist
  {
    public abstract PackedScene Scene { get; set; }
    public abstract Node Graphics { get; set; }
    public abstract IUsageStrategy UsageStrategy { get; set; }
    
    public abstract void Load(Dictionary<string, object> dictionary);
    public abstract Dictionary<string, object> Save();
  }
}
