// The runner's console: in place of the screen and the touch screen it reads commands, one a line,
// from standard input, and prints what happened after each.
using System;
using System.Linq;
using Godot;

namespace lanraro.Host
{
    /// <summary>
    /// Reads commands from standard input in place of a screen. Each line that is not blank and
    /// does not start with # is echoed after "&gt; " and carried out, then followed by Settle.
    /// Settle runs frames and prints the current scene only when it has changed. Tap, Select, Drag
    /// and Close all pass through Touch, which finds the control by an absolute or scene-relative
    /// path and refuses a missing, paused or hidden one with a reason that Print shows. Show prints
    /// visible CanvasItems, with the current scene's coming first. When input ends without quit, a
    /// quit request is still sent and settled.
    /// </summary>
    public static class Program
    {
        private const string Help = "commands: tap PATH | select PATH N | drag PATH DY | close PATH | show | quit";
        private static Node _shownScene;

        public static void Main()
        {
            var tree = Boot.Start();
            Settle(tree);
            string line;
            while (!tree.QuitRequested && (line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                Console.WriteLine("> " + string.Join(" ", words));
                switch (words[0])
                {
                    case "tap" when words.Length == 2:
                        Print(Tap(tree, words[1]));
                        break;
                    case "select" when words.Length == 3 && int.TryParse(words[2], out var index):
                        Print(Select(tree, words[1], index));
                        break;
                    case "drag" when words.Length == 3 && float.TryParse(words[2], out var dy):
                        Print(Drag(tree, words[1], dy));
                        break;
                    case "close" when words.Length == 2:
                        Print(Close(tree, words[1]));
                        break;
                    case "show":
                        Show(tree);
                        break;
                    case "quit":
                        tree.NotifyQuitRequest();
                        break;
                    default:
                        Console.WriteLine(Help);
                        break;
                }

                Settle(tree);
            }

            if (tree.QuitRequested) return;
            tree.NotifyQuitRequest();
            Settle(tree);
        }

        private static void Settle(SceneTree tree)
        {
            Boot.RunFrames(tree);
            if (tree.CurrentScene == _shownScene) return;
            _shownScene = tree.CurrentScene;
            Console.WriteLine($"[scene] {_shownScene?.Filename} ({_shownScene?.Name})");
        }

        private static void Print(string refusal)
        {
            if (refusal != null) Console.WriteLine("refused: " + refusal);
        }

        /// <summary>
        /// A touch pressed then released on the control at path. Each input returns null when
        /// delivered, or why no finger could do it.
        /// </summary>
        public static string Tap(SceneTree tree, string path) => Touch(tree, path, control =>
        {
            control.ReceiveGuiInput(new InputEventScreenTouch {Pressed = true});
            if (!tree.Paused && Godot.Object.IsInstanceValid(control))
                control.ReceiveGuiInput(new InputEventScreenTouch {Pressed = false});
            return null;
        });

        public static string Select(SceneTree tree, string path, int index) => Touch(tree, path, control =>
        {
            if (!(control is ItemList list) || index < 0 || index >= list.GetItemCount()) return $"{path} has no item {index}";
            list.Select(index);
            list.EmitSignal("item_selected", index);
            return null;
        });

        public static string Drag(SceneTree tree, string path, float dy) => Touch(tree, path, control =>
        {
            control.ReceiveGuiInput(new InputEventScreenDrag {Relative = new Vector2(0, dy)});
            return null;
        });

        /// <summary>
        /// The close button in a WindowDialog's corner: hiding the dialog raises popup_hide.
        /// </summary>
        public static string Close(SceneTree tree, string path) => Touch(tree, path, control =>
        {
            if (!(control is WindowDialog dialog)) return $"no dialog at {path}";
            dialog.Hide();
            return null;
        });

        /// <summary>
        /// A path is absolute, or relative to the current scene.
        /// </summary>
        private static string Touch(SceneTree tree, string path, Func<Control, string> act)
        {
            var node = path.StartsWith("/") ? tree.Root.GetNodeOrNull(path) : tree.CurrentScene?.GetNodeOrNull(path);
            if (!(node is Control control)) return $"no control at {path}";
            if (tree.Paused) return "the tree is paused";
            return control.IsVisibleInTree() ? act(control) : $"{path} is not visible";
        }

        private static void Show(SceneTree tree)
        {
            var scene = tree.CurrentScene;
            if (scene != null) ShowVisible(scene, n => scene.GetPathTo(n));
            foreach (Node other in tree.Root.GetChildren())
                if (other != scene)
                    ShowVisible(other, n => n.GetPath());
        }

        private static void ShowVisible(Node node, Func<Node, string> path)
        {
            if (node is CanvasItem item && !item.IsVisibleInTree()) return;
            if (node is CanvasItem) Console.WriteLine($"  {path(node)}  {Describe(node)}");
            foreach (Node child in node.GetChildren()) ShowVisible(child, path);
        }

        private static string Describe(Node node)
        {
            var text = node is Button button ? button.Text : node is Label label ? label.Text : null;
            var description = node.GetType().Name + (string.IsNullOrEmpty(text) ? "" : $" \"{TranslationServer.Translate(text)}\"");
            if (node is BaseButton b)
                description += (b.Pressed ? " [pressed]" : "") + (b.Disabled ? " [disabled]" : "");
            // A texture made at run time has no path, so its size stands for it.
            if (node is Sprite sprite && sprite.Texture != null)
                description += " " + (sprite.Texture.ResourcePath != "" ? sprite.Texture.ResourcePath
                    : $"{sprite.Texture.GetSize().x}x{sprite.Texture.GetSize().y}");
            return description;
        }
    }
}
