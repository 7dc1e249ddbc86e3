// Stand-in for Godot 3's C# API (not the engine): resources and their loader. The .tscn scenes are
// not files here: a scene path resolves through the Scenes registry of builders that the runner and
// tests fill. A .wav or .png that exists under res:// loads as a sound or a texture (not decoded).
using System;
using System.Collections.Concurrent;
using System.IO;

namespace Godot
{
    public class Resource : Reference
    {
        public string ResourcePath { get; set; } = "";

        public virtual void _SetupLocalToScene()
        {
        }

        public void SetupLocalToScene() => Guard(_SetupLocalToScene);
    }

    public class PackedScene : Resource
    {
        /// <summary>
        /// A new node tree from the scene's builder; its root's Filename is the scene path.
        /// </summary>
        public Node Instance(int editState = 0)
        {
            if (!ResourceLoader.Scenes.TryGetValue(ResourcePath, out var build))
            {
                GD.PrintErr($"Scene has no builder: {ResourcePath}");
                return null;
            }

            var root = build();
            root.Filename = ResourcePath;
            return root;
        }
    }

    public static class ResourceLoader
    {
        /// <summary>
        /// Stand-in only: scene path to the builder of its node tree.
        /// </summary>
        public static readonly ConcurrentDictionary<string, Func<Node>> Scenes =
            new ConcurrentDictionary<string, Func<Node>>();

        public static bool Exists(string path, string typeHint = "") =>
            Scenes.ContainsKey(path) || System.IO.File.Exists(ProjectSettings.GlobalizePath(path));

        public static Resource Load(string path, string typeHint = "", bool noCache = false)
        {
            Resource resource = null;
            if (Scenes.ContainsKey(path)) resource = new PackedScene();
            else if (System.IO.File.Exists(ProjectSettings.GlobalizePath(path)))
                switch (Path.GetExtension(path).ToLowerInvariant())
                {
                    case ".wav":
                        resource = new AudioStreamSample();
                        break;
                    case ".png":
                    case ".jpg":
                        resource = new StreamTexture();
                        break;
                }

            if (resource == null)
            {
                GD.PrintErr($"Failed loading resource: {path}");
                return null;
            }

            resource.ResourcePath = path;
            return resource;
        }

        public static T Load<T>(string path, string typeHint = "", bool noCache = false) where T : class =>
            (T) (object) Load(path, typeHint, noCache);

        public static ResourceInteractiveLoader LoadInteractive(string path, string typeHint = "")
        {
            if (Exists(path)) return new ResourceInteractiveLoader(path);
            GD.PrintErr($"Failed loading resource: {path}");
            return null;
        }
    }

    public class ResourceInteractiveLoader : Reference
    {
        private const int Stages = 3;
        private readonly string _path;
        private int _stage;
        private Resource _resource;

        internal ResourceInteractiveLoader(string path) => _path = path;

        public int GetStageCount() => Stages;

        public int GetStage() => _stage;

        public Resource GetResource() => _resource;

        /// <summary>
        /// Ok while stages remain; FileEof once the resource is loaded.
        /// </summary>
        public Error Poll()
        {
            if (_stage < Stages) _stage++;
            if (_stage < Stages) return Error.Ok;
            _resource = _resource ?? ResourceLoader.Load(_path);
            return _resource == null ? Error.CantAcquireResource : Error.FileEof;
        }
    }

    public class Texture : Resource
    {
        public virtual Vector2 GetSize() => new Vector2();
    }

    public class StreamTexture : Texture
    {
    }

    public class ImageTexture : Texture
    {
        private Vector2 _size;

        public void CreateFromImage(Image image, uint flags = 7) =>
            _size = new Vector2(image.GetWidth(), image.GetHeight());

        public override Vector2 GetSize() => _size;
    }

    public class Image : Resource
    {
        private int _width, _height;

        public int GetWidth() => _width;

        public int GetHeight() => _height;

        /// <summary>
        /// Accepts a JPEG and reads its size from its frame header; refuses other bytes.
        /// </summary>
        public Error LoadJpgFromBuffer(byte[] buffer)
        {
            if (buffer == null || buffer.Length < 4 || buffer[0] != 0xFF || buffer[1] != 0xD8) return Error.FileCorrupt;
            for (var i = 2; i + 9 < buffer.Length && buffer[i] == 0xFF;)
            {
                var marker = buffer[i + 1];
                var length = buffer[i + 2] << 8 | buffer[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    _height = buffer[i + 5] << 8 | buffer[i + 6];
                    _width = buffer[i + 7] << 8 | buffer[i + 8];
                    return Error.Ok;
                }

                i += 2 + length;
            }

            return Error.FileCorrupt;
        }
    }

    public class Material : Resource
    {
    }

    public class ShaderMaterial : Material
    {
    }

    public class Font : Resource
    {
    }

    public class DynamicFont : Font
    {
        public int Size { get; set; } = 16;
    }

    public class AudioStream : Resource
    {
    }

    public class AudioStreamSample : AudioStream
    {
    }

    public class InputEvent : Resource
    {
        public virtual bool IsPressed() => false;
    }

    public class InputEventScreenTouch : InputEvent
    {
        public bool Pressed { get; set; }

        public override bool IsPressed() => Pressed;
    }

    public class InputEventScreenDrag : InputEvent
    {
        public Vector2 Relative { get; set; }
    }
}
