// Stand-in for Godot 3's C# API (not the engine): Node, the scene tree, and the frame step that
// the engine runs (deferred calls, timers, finished HTTP requests, queued frees).
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class Node : Object
    {
        internal static readonly object TreeLock = new object();

        private readonly List<Node> _children = new List<Node>();
        private readonly HashSet<string> _groups = new HashSet<string>();
        private string _name;
        private Node _parent;
        private SceneTree _tree;
        private bool _readyNotified;
        private bool _readyCalled;

        public string Name
        {
            get => _name ?? GetType().Name;
            // Sets the name as given. Godot also strips characters such as '/' and ':' and makes
            // the name unique among siblings.
            set => _name = value;
        }

        public string Filename { get; set; } = "";

        public virtual void _EnterTree()
        {
        }

        public virtual void _Ready()
        {
        }

        public SceneTree GetTree() => _tree;

        public bool IsInsideTree() => _tree != null;

        public Node GetParent() => _parent;

        public T GetParent<T>() where T : class => (T) (object) _parent;

        public Collections.Array GetChildren()
        {
            lock (TreeLock) return new Collections.Array(_children);
        }

        public Node GetChild(int idx) => _children[idx];

        public T GetChild<T>(int idx) where T : class => (T) (object) GetChild(idx);

        public void AddChild(Node node, bool legibleUniqueName = false)
        {
            if (node._parent != null)
            {
                GD.PrintErr($"Can't add child '{node.Name}' to '{Name}', already has a parent '{node._parent.Name}'.");
                return;
            }

            lock (TreeLock)
            {
                if (_children.Exists(c => c.Name == node.Name)) node.Name = $"@{node.Name}@{_children.Count + 1}";
                _children.Add(node);
                node._parent = this;
            }

            if (_tree == null) return;
            node.PropagateEnterTree(_tree);
            if (_readyNotified) node.PropagateReady();
        }

        public void RemoveChild(Node node)
        {
            if (node._parent != this)
            {
                GD.PrintErr($"Cannot remove child '{node.Name}' as it is not a child of '{Name}'.");
                return;
            }

            // No _ExitTree callback or "tree_exiting"/"tree_exited" signals happen here, unlike
            // Godot.
            if (_tree != null) node.PropagateExitTree();
            lock (TreeLock)
            {
                _children.Remove(node);
                node._parent = null;
            }
        }

        internal void PropagateEnterTree(SceneTree tree)
        {
            _tree = tree;
            Guard(_EnterTree);
            foreach (var child in _children.ToArray())
                if (child._tree == null)
                    child.PropagateEnterTree(tree);
        }

        internal void PropagateReady()
        {
            _readyNotified = true;
            foreach (var child in _children.ToArray()) child.PropagateReady();
            if (_readyCalled) return;
            _readyCalled = true;
            Guard(_Ready);
        }

        private void PropagateExitTree()
        {
            foreach (var child in _children.ToArray().Reverse()) child.PropagateExitTree();
            if (_tree?.CurrentScene == this) _tree.CurrentScene = null;
            _tree = null;
            _readyNotified = false;
        }

        public void Free()
        {
            if (Freed) return;
            _parent?.RemoveChild(this);
            foreach (var child in _children.ToArray()) child.Free();
            Unregister();
        }

        public void QueueFree() => SceneTree.QueueDelete(this);

        public void Raise()
        {
            if (_parent == null) return;
            lock (TreeLock)
            {
                _parent._children.Remove(this);
                _parent._children.Add(this);
            }
        }

        // ---- paths ----

        public NodePath GetPath() =>
            _tree == null ? new NodePath("") : new NodePath(_parent == null ? "/" + Name : _parent.GetPath() + "/" + Name);

        public NodePath GetPathTo(Node node)
        {
            var mine = Ancestry();
            var theirs = node.Ancestry();
            var common = 0;
            while (common < mine.Count && common < theirs.Count && mine[common] == theirs[common]) common++;
            var parts = Enumerable.Repeat("..", mine.Count - common).Concat(theirs.Skip(common).Select(n => n.Name)).ToList();
            return new NodePath(parts.Count == 0 ? "." : string.Join("/", parts));
        }

        private List<Node> Ancestry()
        {
            var list = new List<Node>();
            for (var n = this; n != null; n = n._parent) list.Insert(0, n);
            return list;
        }

        public Node GetNodeOrNull(NodePath path)
        {
            string text = path;
            if (string.IsNullOrEmpty(text)) return null;
            var current = this;
            var names = text.Split('/').Where(s => s.Length > 0).ToList();
            if (text.StartsWith("/"))
            {
                if (_tree == null || names.Count == 0 || names[0] != _tree.Root.Name) return null;
                current = _tree.Root;
                names.RemoveAt(0);
            }

            foreach (var name in names)
            {
                if (current == null) return null;
                lock (TreeLock)
                    current = name == "." ? current : name == ".." ? current._parent : current._children.Find(c => c.Name == name);
            }

            return current;
        }

        public Node GetNode(NodePath path)
        {
            var node = GetNodeOrNull(path);
            if (node == null) GD.PrintErr($"Node not found: {path} (from {GetPath()}).");
            return node;
        }

        public T GetNode<T>(NodePath path) where T : class => (T) (object) GetNode(path);

        public T GetNodeOrNull<T>(NodePath path) where T : class => GetNodeOrNull(path) as T;

        // ---- groups ----

        public void AddToGroup(string group, bool persistent = false) => _groups.Add(group);

        internal void CollectGroup(string group, Collections.Array into)
        {
            if (_groups.Contains(group)) into.Add(this);
            foreach (var child in _children) child.CollectGroup(group, into);
        }

        internal void PropagateNotification(int what)
        {
            Notification(what);
            foreach (var child in _children.ToArray()) child.PropagateNotification(what);
        }
    }

    public class Viewport : Node
    {
    }

    public class MainLoop : Object
    {
        public const int NotificationWmQuitRequest = 1006;
    }

    public class SceneTreeTimer : Reference
    {
        public float TimeLeft { get; set; }
        internal bool PauseModeProcess;
    }

    public class SceneTree : MainLoop
    {
        private static readonly List<Node> DeleteQueue = new List<Node>();
        private readonly List<SceneTreeTimer> _timers = new List<SceneTreeTimer>();
        private bool _autoAcceptQuit = true;

        public Viewport Root { get; }
        public Node CurrentScene { get; set; }
        public bool Paused { get; set; }
        public bool QuitRequested { get; private set; }

        public SceneTree()
        {
            Current = this;
            MessageQueue.Clear();
            lock (DeleteQueue) DeleteQueue.Clear();
            Root = new Viewport {Name = "root"};
            Root.PropagateEnterTree(this);
            Root.PropagateReady();
        }

        internal static SceneTree Current { get; private set; }

        public void SetAutoAcceptQuit(bool enabled) => _autoAcceptQuit = enabled;

        /// <summary>
        /// Only flags the request. The exit code is ignored, whereas Godot's quit also sets it as
        /// the process's exit status.
        /// </summary>
        public void Quit(int exitCode = -1) => QuitRequested = true;

        public SceneTreeTimer CreateTimer(float timeSec, bool pauseModeProcess = true)
        {
            var timer = new SceneTreeTimer {TimeLeft = timeSec, PauseModeProcess = pauseModeProcess};
            _timers.Add(timer);
            return timer;
        }

        public Collections.Array GetNodesInGroup(string group)
        {
            var nodes = new Collections.Array();
            lock (Node.TreeLock) Root.CollectGroup(group, nodes);
            return nodes;
        }

        internal static void QueueDelete(Node node)
        {
            lock (DeleteQueue)
                if (!DeleteQueue.Contains(node))
                    DeleteQueue.Add(node);
        }

        // ---- the engine's part (stand-in only) ----

        /// <summary>
        /// The close button or back key: every node gets the quit request; the tree quits only
        /// while auto-accept is on.
        /// </summary>
        public void NotifyQuitRequest()
        {
            Root.PropagateNotification(NotificationWmQuitRequest);
            if (_autoAcceptQuit) Quit();
        }

        /// <summary>
        /// Work still under way: deferred calls, a loading thread, HTTP requests, frame waits.
        /// </summary>
        public bool HasPending => !MessageQueue.IsEmpty || Thread.ActiveCount > 0 || HTTPRequest.InFlight > 0 ||
                                  HasConnections("idle_frame");

        /// <summary>
        /// One frame of delta seconds.
        /// </summary>
        public void Idle(float delta)
        {
            // No _Process or _PhysicsProcess callbacks run in this step. Timers here also fire
            // before "idle_frame", while Godot emits "idle_frame" first and runs timers last,
            // after freeing queued nodes.
            MessageQueue.Flush();
            foreach (var timer in _timers.ToArray())
            {
                if (Paused && !timer.PauseModeProcess) continue;
                timer.TimeLeft -= delta;
                if (timer.TimeLeft > 0) continue;
                _timers.Remove(timer);
                timer.EmitSignal("timeout");
            }

            EmitSignal("idle_frame");
            MessageQueue.Flush();
            Node[] deleted;
            lock (DeleteQueue)
            {
                deleted = DeleteQueue.ToArray();
                DeleteQueue.Clear();
            }

            foreach (var node in deleted) node.Free();
        }
    }
}
