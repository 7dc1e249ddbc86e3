using System.Collections.Generic;
using Godot;
using Newtonsoft.Json;
using lanraro.scripts.logic.usagestrategy;

namespace lanraro.scripts.logic.types.item
{
  /// <summary>
  /// A part of an item assembled from several parts; FriendItems lists the scenes that also count
  /// as a match for it.
  /// </summary>
  public class CollectionItem : ItemBase
  {
    [Export] public override PackedScene Scene { get; set; }
    [Export] public List<CollectionItem> FriendItems { get; set; }
    public override Node Graphics { get; set; }
    public bool IsItemUnited { get; set; }
    public bool IsCollected { get; set; }
    private bool _isSaving;

    public override IUsageStrategy UsageStrategy { get; set; } = new CollectionUsageStrategy();

    public override Dictionary<string, object> Save()
    {
      Godot.Collections.Array<Dictionary<string, object>> friendItems = new Godot.Collections.Array<Dictionary<string, object>>();
      // Each friend is saved in turn through the same method, so a friend's own friend list is
      // saved too. An item met again while its own save runs (a friend that lists it back) is
      // saved with no friends, so the save ends.
      if (!_isSaving)
      {
        _isSaving = true;
        FriendItems.ForEach(f => friendItems.Add(f.Save()));
        _isSaving = false;
      }
      
      return new Dictionary<string, object>()
      {
        { "Type", GetType().ToString() },
        { "Scene", Scene.ResourcePath },
        { "FriendItems", JsonConvert.SerializeObject(friendItems) },
        { "IsItemUnited", IsItemUnited },
        { "IsCollected", IsCollected }
      };
    }

    public override void Load(Dictionary<string, object> dictionary)
    {
      Scene = (PackedScene)ResourceLoader.Load(dictionary["Scene"] as string);

      IsItemUnited = (bool)dictionary["IsItemUnited"];
      IsCollected = (bool)dictionary["IsCollected"];
      // Friends are rebuilt as fresh instances from nested JSON; links to earlier shared instances
      // are not kept.
      List<Dictionary<string, object>> friendItemData = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(dictionary["FriendItems"].ToString());
      FriendItems = new List<CollectionItem>();
      foreach (Dictionary<string, object> p in friendItemData)
      {
        CollectionItem friendItem = new CollectionItem();
        friendItem.Load(p);
        FriendItems.Add(friendItem);
      }
    }
  }
}
