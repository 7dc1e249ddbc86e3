/*
 * Level grid that reads the saved Level array and creates one ChooseLevelItem per entry. Each item
 * gets its 1-based number, its state and this page. LevelButtonGuiInput handles a touch on a level
 * by rereading the saved states. It then loads the scene, goes to the bonus page, or ignores the
 * touch.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.autoload.preloader;
using lanraro.scripts.fragments;
using lanraro.scripts.logic;

namespace lanraro.scripts.scenes
{
	public class LevelSelectPage : MarginContainer
	{
		private GridContainer _gridContainer;
		private MainMenu _mainMenu;
		private ButtonWithSound _navToBonusButton;

		public override void _Ready()
		{
			_gridContainer = GetNode<GridContainer>("VBoxContainer/Levels");
			_mainMenu = GetParent<MainMenu>();
			_navToBonusButton = GetNodeOrNull<ButtonWithSound>("VBoxContainer/Bonus");
			_navToBonusButton?.Connect("pressed", this, "NavToBonus");

			AddLevelItems();
		}

		private void NavToBonus()
		{
			_mainMenu.NavigateToPage(_mainMenu.bonusPage);
		}

		private void AddLevelItems()
		{
			var itemScene = GD.Load<PackedScene>("res://fragments/ChooseLevelItem.tscn");
			var levelsStates = Disk.Retrieve("GameSection", "LevelsStatesKey") as Level[];
			if (levelsStates == null) return;

			for (var i = 0; i < levelsStates.Length; i++)
			{
				var item = itemScene.Instance();
				// SetInfo is deferred, so it runs after the item has been added to the grid below.
				// Index 0 is shown as level 1.
				item.CallDeferred("SetInfo", i + 1, levelsStates[i], this);
				_gridContainer.AddChild(item);
			}
		}

		private void LevelButtonGuiInput(InputEvent inputEvent, string scenePath, int levelPosInArray)
		{
			if (C.IsScreenTouched(inputEvent))
			{
				// States are read again rather than cached, so any progress saved since the grid
				// was built is used.
				var levelsStates = Disk.Retrieve("GameSection", "LevelsStatesKey") as Level[];
				if (levelsStates == null) return;

				// Only Unlocked and LockedBonus act; every other state falls through to default
				// and does nothing.
				switch (levelsStates[levelPosInArray])
				{
					case Level.Unlocked:
						GetNode<Preloader>("/root/Preloader").LoadScene(scenePath);
						break;
					case Level.LockedBonus:
						NavToBonus();
						break;
					default:
						break;
				}
			}

			// The event is disposed whether or not it was a touch.
			inputEvent.Dispose();
		}
	}
}
