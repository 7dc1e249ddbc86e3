// Stand-in for Godot 3's C# API (not the engine): value types, NodePath, collections, attributes,
// enums and string extensions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public enum Error
    {
        Ok = 0,
        Failed = 1,
        FileNotFound = 7,
        FileCantOpen = 12,
        FileUnrecognized = 15,
        FileCorrupt = 16,
        FileEof = 18,
        AlreadyInUse = 22,
        CantAcquireResource = 28,
        InvalidParameter = 31,
        Busy = 44
    }

    public enum PropertyHint
    {
        None = 0,
        PlaceholderText = 21
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
        /// <summary>
        /// The hint arguments are dropped here, while Godot's attribute keeps them for the editor
        /// to read.
        /// </summary>
        public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "")
        {
        }
    }

    [AttributeUsage(AttributeTargets.Delegate)]
    public class SignalAttribute : Attribute
    {
    }

    public static class StringExtensions
    {
        public static int Find(this string instance, string what, int from = 0, bool caseSensitive = true) =>
            instance.IndexOf(what, from, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
    }

    public sealed class NodePath
    {
        private readonly string _path;

        public NodePath() : this("")
        {
        }

        public NodePath(string path) => _path = path ?? "";

        public static implicit operator NodePath(string from) => new NodePath(from);

        public static implicit operator string(NodePath from) => from?._path;

        private string[] Names => _path.Split(':')[0].Split('/').Where(n => n.Length > 0).ToArray();

        public string GetName(int idx) => Names[idx];

        public int GetNameCount() => Names.Length;

        public bool IsEmpty() => _path.Length == 0;

        public override string ToString() => _path;

        public override bool Equals(object obj) => obj is NodePath other && other._path == _path;

        public override int GetHashCode() => _path.GetHashCode();
    }

    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Only subtraction and equality are defined here. Godot's Vector2 also has addition,
        /// scaling, Length, Normalized and its other vector members.
        /// </summary>
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);
        public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);

        public bool Equals(Vector2 other) => x == other.x && y == other.y;
        public override bool Equals(object obj) => obj is Vector2 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x}, {y})";
    }

    public struct Rect2
    {
        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }

        public Rect2(Vector2 position, Vector2 size)
        {
            Position = position;
            Size = size;
        }
    }

    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static bool operator ==(Color x, Color y) => x.Equals(y);
        public static bool operator !=(Color x, Color y) => !x.Equals(y);

        public bool Equals(Color other) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"({r}, {g}, {b}, {a})";
    }
}

namespace Godot.Collections
{
    public class Array : List<object>
    {
        public Array()
        {
        }

        public Array(IEnumerable<object> collection) : base(collection)
        {
        }
    }

    /// <summary>
    /// Serialised by Newtonsoft as a JSON array, as a list is.
    /// </summary>
    public class Array<T> : List<T>
    {
    }

    public class Dictionary : Dictionary<object, object>
    {
        public bool Contains(object key) => ContainsKey(key);
    }
}
