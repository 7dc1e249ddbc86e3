/*
 * Node2D that joins the SaveMe group when ready and saves its path and visibility. Load restores
 * only visibility and expects the Visible key to hold a bool.
 */
using System.Collections.Generic;
using Godot;

namespace lanraro.scripts.logic.types.other
{
  public class PersistableNode2D : Node2D, IPersist
  {
    public override void _Ready()
    {
      AddToGroup("SaveMe");
    }

    public Dictionary<string, object> Save()
    {
      return new Dictionary<string, object>()
      {
        { "GetPath", GetPath().ToString() },
        { "Visible", Visible },
      };
    }
    
    public void Load(Dictionary<string, object> dictionary)
    {
      Visible = (bool) dictionary["Visible"];
    }
  }
}
