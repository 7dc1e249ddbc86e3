// Stand-in for Godot 3's C# API (not the engine): CanvasItem, the Controls and 2D nodes the scripts
// use, with Godot 3's semantics for visibility, buttons, ranges, item lists and popups. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class CanvasItem : Node
    {
        private bool _visible = true;

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                // Godot also emits "visibility_changed" here; this stub emits nothing itself.
                VisibilityChanged();
            }
        }

        public Material Material { get; set; }

        internal virtual void VisibilityChanged()
        {
        }

        public void Show() => Visible = true;

        public void Hide() => Visible = false;

        /// <summary>
        /// On screen only while every CanvasItem above it is visible too.
        /// </summary>
        public bool IsVisibleInTree()
        {
            for (Node n = this; n is CanvasItem item; n = n.GetParent())
                if (!item.Visible)
                    return false;
            return IsInsideTree();
        }
    }

    public class Control : CanvasItem
    {
        public Vector2 RectPosition { get; set; }
        public Vector2 RectSize { get; set; }

        public Rect2 GetRect() => new Rect2(RectPosition, RectSize);

        public virtual void _GuiInput(InputEvent @event)
        {
        }

        /// <summary>
        /// Stand-in only: delivers an input event to this control as the viewport does for a touch on it.
        /// </summary>
        public virtual void ReceiveGuiInput(InputEvent @event)
        {
            EmitSignal("gui_input", @event);
            Guard(() => _GuiInput(@event));
        }
    }

    public class BaseButton : Control
    {
        private bool _pressed;

        public bool Disabled { get; set; }
        public bool ToggleMode { get; set; }

        /// <summary>
        /// Acts only in toggle mode, and then emits "toggled".
        /// </summary>
        public bool Pressed
        {
            get => _pressed;
            set
            {
                if (!ToggleMode || _pressed == value) return;
                _pressed = value;
                Toggled();
            }
        }

        public virtual void _Pressed()
        {
        }

        public virtual void _Toggled(bool buttonPressed)
        {
        }

        private void Toggled()
        {
            Guard(() => _Toggled(_pressed));
            EmitSignal("toggled", _pressed);
        }

        public override void ReceiveGuiInput(InputEvent @event)
        {
            base.ReceiveGuiInput(@event);
            // Any released screen touch clicks here. Godot 3 buttons take mouse buttons or
            // ui_accept, and click only if the press began on them.
            if (@event is InputEventScreenTouch touch && !touch.Pressed) Click();
        }

        /// <summary>
        /// A click released on the button: nothing while disabled; in toggle mode Pressed flips first.
        /// </summary>
        private void Click()
        {
            if (Disabled) return;
            if (ToggleMode)
            {
                _pressed = !_pressed;
                Toggled();
            }

            Guard(_Pressed);
            EmitSignal("pressed");
        }
    }

    public class Button : BaseButton
    {
        public string Text { get; set; } = "";
        public Texture Icon { get; set; }
    }

    public class TextureButton : BaseButton
    {
    }

    public class CheckBox : Button
    {
        public CheckBox() => ToggleMode = true;
    }

    public class Label : Control
    {
        public string Text { get; set; } = "";
    }

    public class ColorRect : Control
    {
        public Color Color { get; set; } = new Color(1, 1, 1);
    }

    public class Container : Control
    {
    }

    public class MarginContainer : Container
    {
    }

    public class CenterContainer : Container
    {
    }

    public class PanelContainer : Container
    {
    }

    public class GridContainer : Container
    {
        public int Columns { get; set; } = 1;
    }

    public class BoxContainer : Container
    {
    }

    public class VBoxContainer : BoxContainer
    {
    }

    public class HBoxContainer : BoxContainer
    {
    }

    public class Range : Control
    {
        private float _value;

        public float MinValue { get; set; }
        public float MaxValue { get; set; } = 100;

        /// <summary>
        /// Always kept within MinValue and MaxValue.
        /// </summary>
        public float Value
        {
            get => _value;
            // Only clamps. Godot also rounds to the step, which is 1 by default, and emits
            // "value_changed". So 2.4 stays 2.4 here.
            set => _value = Math.Max(MinValue, Math.Min(MaxValue, value));
        }

        public void SetMax(float max) => MaxValue = max;

        public void SetValue(float value) => Value = value;
    }

    public class ScrollBar : Range
    {
    }

    public class VScrollBar : ScrollBar
    {
        public VScrollBar() => MaxValue = 0;
    }

    public class ProgressBar : Range
    {
    }

    public class ItemList : Control
    {
        private const float RowHeight = 24;

        private class Item
        {
            public string Text;
            public Texture Icon;
            public object Metadata;
            public bool Selectable;
            public bool Selected;
        }

        private List<Item> _items = new List<Item>();
        private readonly VScrollBar _scroll = new VScrollBar();

        public int GetItemCount() => _items.Count;

        public void AddItem(string text, Texture icon = null, bool selectable = true)
        {
            _items.Add(new Item {Text = text, Icon = icon, Selectable = selectable});
            _scroll.MaxValue = _items.Count * RowHeight;
        }

        public string GetItemText(int idx) => _items[idx].Text;

        public void SetItemMetadata(int idx, object metadata) => _items[idx].Metadata = metadata;

        public object GetItemMetadata(int idx) => _items[idx].Metadata;

        public void SetItemIcon(int idx, Texture icon) => _items[idx].Icon = icon;

        public void Select(int idx, bool single = true)
        {
            // Clears the other selections even when idx is not selectable; in that case Godot
            // changes nothing.
            if (single) _items.ForEach(i => i.Selected = false);
            if (_items[idx].Selectable) _items[idx].Selected = true;
        }

        public int[] GetSelectedItems() =>
            Enumerable.Range(0, _items.Count).Where(i => _items[i].Selected).ToArray();

        /// <summary>
        /// Each item keeps its own metadata, icon and selection.
        /// </summary>
        public void SortItemsByText() => _items = _items.OrderBy(i => i.Text, StringComparer.Ordinal).ToList();

        /// <summary>
        /// Empty here: Godot scrolls to the current item on its next draw.
        /// </summary>
        public void EnsureCurrentIsVisible()
        {
        }

        public VScrollBar GetVScroll() => _scroll;
    }

    public class Popup : Control
    {
        public Popup() => Visible = false;

        public void Popup_(Rect2? bounds = null)
        {
            // The bounds are ignored and no "about_to_show" is emitted, unlike Godot's popup().
            Show();
        }

        internal override void VisibilityChanged()
        {
            if (!Visible) EmitSignal("popup_hide");
        }
    }

    public class WindowDialog : Popup
    {
    }

    public class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }
        public Vector2 Scale { get; set; } = new Vector2(1, 1);
    }

    public class Sprite : Node2D
    {
        public Texture Texture { get; set; }
    }

    public class Polygon2D : Node2D
    {
        public Color Color { get; set; } = new Color(1, 1, 1);
    }

    public class CPUParticles2D : Node2D
    {
        public bool Emitting { get; set; }
    }

    public class AnimationPlayer : Node
    {
        public string CurrentAnimation { get; set; } = "";

        public void Play(string name = "", float customBlend = -1, float customSpeed = 1, bool fromEnd = false)
        {
            // Only records the name: nothing plays and "animation_finished" never comes.
            if (name != "") CurrentAnimation = name;
        }
    }

    public class AudioStreamPlayer : Node
    {
        public AudioStream Stream { get; set; }
        public float VolumeDb { get; set; }
        public string Bus { get; set; } = "Master";
        public bool Playing { get; private set; }

        /// <summary>
        /// Prints what plays on which bus, and that the bus is muted when it is.
        /// </summary>
        public void Play(float fromPosition = 0)
        {
            if (Stream == null) return;
            // Playing then stays true and "finished" never fires, unlike Godot.
            Playing = true;
            var muted = AudioServer.IsBusMute(AudioServer.GetBusIndex(Bus)) ? " (muted)" : "";
            GD.Print($"[sound] {System.IO.Path.GetFileName(Stream.ResourcePath)} on {Bus}{muted}");
        }
    }
}
