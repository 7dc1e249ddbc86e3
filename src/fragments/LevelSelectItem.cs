/*
 * Tile in the level selection that shows a level's number, preview image and lock state, and
 * forwards touches on its image to the parent list. SetInfo builds the image and scene paths from
 * the level number. It binds the scene path and a zero-based index to the parent's
 * LevelButtonGuiInput handler.
 */
using System;
using Godot;
using lanraro.scripts.logic;

namespace lanraro.scripts.fragments
{
    public class LevelSelectItem : CenterContainer
    {
        private const string ImageBasePath = @"res://assets/graphics/level";
        private const string SceneBasePath = @"res://scenes/level";
        
        private Texture goldLock, silverLock;

        private Label itemLevelNr;
        private Sprite itemImage, itemLock;

        public override void _Ready()
        {
            goldLock = GD.Load<Texture>("res://assets/graphics/other/levelselect/lock/gold_lock.png");
            silverLock = GD.Load<Texture>("res://assets/graphics/other/levelselect/lock/silver_lock.png");
            
            itemLevelNr = GetNode<Label>("Nr");
            itemImage = GetNode<Sprite>("Image");
            itemLock = GetNode<Sprite>("Lock");
        }

        public void SetInfo(int levelNr, Level levelState, Control parent)
        {
            itemLevelNr.Text = levelNr.ToString();
            var formattedLevelNr = levelNr.ToString();
            itemImage.Texture = GD.Load<Texture>(GetItemImagePath(formattedLevelNr));
            var scenePath = SceneBasePath.Insert(SceneBasePath.Length, formattedLevelNr + "/Level" + formattedLevelNr + ".tscn");

            switch (levelState)
            {
                // Unlocked hides the lock, Locked shows the silver lock and LockedBonus the gold
                // one; any other value throws.
                case Level.Unlocked:
                    itemLock.Visible = false;
                    break;
                case Level.Locked:
                    itemLock.Visible = true;
                    itemLock.Texture = silverLock;
                    break;
                case Level.LockedBonus:
                    itemLock.Visible = true;
                    itemLock.Texture = goldLock;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(levelState), levelState, null);
            }
            
            var itemTouchArea = itemImage.GetNode<Control>("TouchArea");

            // gui_input passes the event first, then the bound scene path and index; level 3 binds
            // index 2.
            itemTouchArea.Connect("gui_input", parent, "LevelButtonGuiInput",
                new Godot.Collections.Array {scenePath, levelNr - 1});
        }

        private static string GetItemImagePath(string levelNr)
        {
            return ImageBasePath.Insert(ImageBasePath.Length, levelNr + "/ls_" + levelNr + ".png");
        }
    }
}
