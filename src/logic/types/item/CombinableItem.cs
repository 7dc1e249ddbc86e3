/*
 * Holds an item that can be joined with another: its scene plus a list of pairs, each naming a
 * partner scene and the item the two make. Save writes the pairs as a JSON string inside the
 * dictionary, and Load rebuilds them one at a time through ItemPair.Load.
 */
using System;
using System.Collections.Generic;
using Godot;
using Newtonsoft.Json;
using lanraro.scripts.logic.usagestrategy;

namespace lanraro.scripts.logic.types.item
{
  public class CombinableItem : ItemBase
  {
    [Export] public override PackedScene Scene { get; set; }
    [Export] public List<ItemPair> ItemPairs { get; set; }

    public override Node Graphics { get; set; }

    public override IUsageStrategy UsageStrategy { get; set; } = new CombinableUsageStrategy();

    public override Dictionary<string, object> Save()
    {
      List<Dictionary<string, object>> itemPairs = new List<Dictionary<string, object>>();
      // Each pair saves its own result item as JSON, so nested items end up as JSON strings inside
      // this JSON string.
      ItemPairs.ForEach(p => itemPairs.Add(p.Save()));

      return new Dictionary<string, object>()
      {
        { "Type", GetType().ToString() },
        { "Scene", Scene.ResourcePath },
        { "ItemPairs", JsonConvert.SerializeObject(itemPairs) }
      };
    }

    public override void Load(Dictionary<string, object> dictionary)
    {
      const string sceneKey = "Scene";
      const string itemPairsKey = "ItemPairs";

      // When either key is missing, nothing changes. When a key is present but null, both values
      // are only printed, so Scene and ItemPairs keep what they held before.
      if (dictionary.TryGetValue(sceneKey, out var sceneValue) && dictionary.TryGetValue(itemPairsKey, out var itemPairsValue))
      {
        if (sceneValue != null && itemPairsValue != null)
        {
          Scene = (PackedScene)ResourceLoader.Load(dictionary[sceneKey] as string);
          List<Dictionary<string, object>> itemPairData = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(dictionary[itemPairsKey].ToString());
          ItemPairs = new List<ItemPair>();
          foreach (Dictionary<string, object> p in itemPairData)
          {
            ItemPair itemPair = new ItemPair();
            itemPair.Load(p);
            ItemPairs.Add(itemPair);
          }
        }
        else
        {
          GD.PrintErr("sceneValue: ", sceneValue);
          GD.PrintErr("itemPairsValue: ", itemPairsValue);
        }
      }
    }
  }
}
