/*
 * Links a partner scene to the item a combination produces. The scene is saved as its resource
 * path and the result item as a JSON string of its own saved dictionary.
 */
using System;
using System.Collections.Generic;
using Godot;
using Newtonsoft.Json;
using lanraro.scripts.logic.usagestrategy;

namespace lanraro.scripts.logic.types.item
{
  public class ItemPair : Resource, IPersist
  {
    [Export] public PackedScene ConnectTo { get; set; }
    [Export] public ItemBase ResultItem { get; set; }

    public Dictionary<string, object> Save()
    {
      return new Dictionary<string, object>()
      {
        { "ConnectTo", ConnectTo.ResourcePath },
        { "ResultItem", JsonConvert.SerializeObject(ResultItem.Save()) }
      };
    }

    public void Load(Dictionary<string, object> dictionary)
    {
      ConnectTo = (PackedScene)ResourceLoader.Load(dictionary["ConnectTo"] as string);
      Dictionary<string, object> resultItemData = JsonConvert.DeserializeObject<Dictionary<string, object>>(dictionary["ResultItem"].ToString());
      var typeString = resultItemData["Type"] as string;
      // The result's class is rebuilt from the saved Type name. An unknown name gives typeof(int),
      // whose instance is not an ItemBase, so ResultItem becomes null and Load is skipped.
      ResultItem = Activator.CreateInstance(Type.GetType(typeString ?? "int") ?? typeof(int)) as ItemBase;
      ResultItem?.Load(resultItemData);
    }
  }
}
