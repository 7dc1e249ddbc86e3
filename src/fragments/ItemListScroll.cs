/*
 * Lets a touch drag scroll the list by moving its vertical scroll bar.
 */
namespace lanraro.scripts.fragments {
    using Godot;

    public class ItemListScroll : ItemList {
        public ScrollBar ScrollBar { get; set; }

        public override void _Ready() {
            ScrollBar = GetVScroll();
            Connect("gui_input", this, nameof(OnGuiInput));
        }

        private void OnGuiInput(InputEvent @event) {
            if (@event is InputEventScreenDrag eventScreenDrag) {
                // Subtracting the drag moves the content with the finger: a 30-pixel downward drag
                // lowers the value by 30 and shows earlier rows.
                ScrollBar.Value -= eventScreenDrag.Relative.y;
            }
            
            @event.Dispose();
        }
    }
}
