/*
 * Area where an inventory item is used. The item's usage strategy checks it against UsableItem and
 * then calls effects here: particles, dropping first views of listed areas, and setting
 * IsItemUsed, which Save and Load carry across sessions.
 */
using System.Collections.Generic;
using Godot;
using lanraro.scripts.logic.types.item;
using System.Linq;

namespace lanraro.scripts.logic.types.navigation
{
  public class UsageArea : ClickAreaBase
  {
    [Export] public PackedScene UsableItem { get; set; }
    [Export] public ItemBase RedeemableItem { get; set; }
    [Export] public List<NodePath> FirstViewRemovalAreas { get; set; } = new List<NodePath>();
    [Export] public NodePath SuperViewToRemove { get; set; } = new NodePath();
    [Export] public AudioStreamSample FailureSound { get; set; }
    [Export] public NodePath ParticlesEffect { get; set; } = new NodePath();
    [Export] public override List<NodePath> Views { get; set; } = new List<NodePath>();
    [Export] public override List<NodePath> ViewsToToggle { get; set; } = new List<NodePath>();
    [Export] public override AudioStreamSample SoundEffect { get; set; }

    public bool IsItemUsed { get; set; }

    protected override void ConvertAllPathsToAbsolute()
    {
      base.ConvertAllPathsToAbsolute();
      FirstViewRemovalAreas = FirstViewRemovalAreas.ConvertAll(ConvertToRelative);
    }

    public void RemoveDeprecatedViews()
    {
      foreach (NodePath areaPath in FirstViewRemovalAreas)
      {
        var areaViews = GetNode<ClickAreaBase>(areaPath).Views;
        // Each listed area loses its first view, so its next view becomes the one GetTopView
        // returns.
        GetNode<ClickAreaBase>(areaPath).Views = areaViews.Skip(1).ToList();
      }
    }

    public void PlayParticlesEffect()
    {
      // A missing node, or a node that is not CPUParticles2D, skips the effect without error.
      if (!(GetNodeOrNull(ParticlesEffect) is CPUParticles2D particles)) return;
      
      particles.Visible = true;
      particles.Emitting = true;
    }

    public override Dictionary<string, object> Save()
    {
      // This repeats the base fields instead of calling base.Save, so any change to the base save
      // must be copied here.
      return new Dictionary<string, object>
      {
        { "GetPath", GetPath().ToString() }, 
        { "Views", Views.Select(p => p.ToString()).ToArray() },
        { "IsItemUsed", IsItemUsed },
      };
    }

    public override void Load(Dictionary<string, object> dictionary)
    {
      base.Load(dictionary);
      IsItemUsed = (bool) dictionary["IsItemUsed"];
    }
  }
}
