// Stand-in for Godot 3's C# API (not the engine): res:// and user:// paths, File, Directory,
// ConfigFile with really encrypted files, and OS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Godot
{
    public static class ProjectSettings
    {
        private static string _resourceRoot;

        /// <summary>
        /// res:// is the project's root: GODOT_RES_DIR, or the nearest folder up from here that
        /// holds gameconf.json.
        /// </summary>
        public static string ResourceRoot =>
            Environment.GetEnvironmentVariable("GODOT_RES_DIR") ?? (_resourceRoot = _resourceRoot ?? FindRoot());

        private static string FindRoot()
        {
            foreach (var start in new[] {System.IO.Directory.GetCurrentDirectory(), AppContext.BaseDirectory})
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (System.IO.File.Exists(Path.Combine(dir.FullName, "gameconf.json")))
                        return dir.FullName;
            return System.IO.Directory.GetCurrentDirectory();
        }

        public static string GlobalizePath(string path)
        {
            if (path.StartsWith("res://")) return Path.Combine(ResourceRoot, path.Substring(6));
            if (path.StartsWith("user://")) return Path.Combine(OS.GetUserDataDir(), path.Substring(7));
            return path;
        }
    }

    public static class OS
    {
        /// <summary>
        /// This machine's id.
        /// </summary>
        public static string GetUniqueId()
        {
            const string machineId = "/etc/machine-id";
            return System.IO.File.Exists(machineId) ? System.IO.File.ReadAllText(machineId).Trim() : Environment.MachineName;
        }

        /// <summary>
        /// user:// : GODOT_USER_DIR, or the folder Godot uses on Linux.
        /// </summary>
        public static string GetUserDataDir()
        {
            var dir = Environment.GetEnvironmentVariable("GODOT_USER_DIR") ??
                      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                          "godot", "app_userdata", "lanraro");
            System.IO.Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// No browser or store here: prints the address it would open.
        /// </summary>
        public static Error ShellOpen(string uri)
        {
            GD.Print($"[shell_open] {uri}");
            return Error.Ok;
        }
    }

    public class File : Reference
    {
        public enum ModeFlags
        {
            Read = 1,
            Write = 2,
            ReadWrite = 3,
            WriteRead = 7
        }

        private byte[] _content;
        private int _position;
        private FileStream _writer;

        public Error Open(string path, ModeFlags flags)
        {
            Close();
            var real = ProjectSettings.GlobalizePath(path);
            if (flags == ModeFlags.Read)
            {
                if (!System.IO.File.Exists(real)) return Error.FileNotFound;
                _content = System.IO.File.ReadAllBytes(real);
                _position = 0;
                return Error.Ok;
            }

            // Every mode other than Read truncates and writes only, creating missing folders.
            // Godot's ReadWrite keeps the contents, fails on a missing file and allows reads, and
            // Godot creates no folders.
            try
            {
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(real));
                _writer = new FileStream(real, FileMode.Create, FileAccess.Write);
                return Error.Ok;
            }
            catch (IOException)
            {
                return Error.FileCantOpen;
            }
        }

        public bool FileExists(string path) => System.IO.File.Exists(ProjectSettings.GlobalizePath(path));

        public string GetAsText() => _content == null ? "" : Encoding.UTF8.GetString(_content);

        public long GetPosition() => _position;

        public long GetLen() => _content?.Length ?? _writer?.Length ?? 0;

        public string GetLine()
        {
            var end = Array.IndexOf(_content, (byte) '\n', _position);
            if (end < 0) end = _content.Length;
            // A '\r' before the newline stays in the line here; Godot's get_line drops it.
            var line = Encoding.UTF8.GetString(_content, _position, end - _position);
            _position = Math.Min(end + 1, _content.Length);
            return line;
        }

        public void StoreLine(string line)
        {
            var bytes = Encoding.UTF8.GetBytes(line + "\n");
            _writer.Write(bytes, 0, bytes.Length);
        }

        public void Close()
        {
            _writer?.Dispose();
            _writer = null;
            _content = null;
        }
    }

    public class Directory : Reference
    {
        private string _current = "res://";

        public Error Open(string path)
        {
            if (!System.IO.Directory.Exists(ProjectSettings.GlobalizePath(path))) return Error.InvalidParameter;
            _current = path;
            return Error.Ok;
        }

        private string Real(string path) =>
            ProjectSettings.GlobalizePath(path.Contains("://") ? path : _current.TrimEnd('/') + "/" + path);

        public bool FileExists(string path) => System.IO.File.Exists(Real(path));

        public Error Remove(string path)
        {
            var real = Real(path);
            // Only files are removed; Godot also deletes an empty directory.
            if (!System.IO.File.Exists(real)) return Error.Failed;
            System.IO.File.Delete(real);
            return Error.Ok;
        }
    }

    /// <summary>
    /// Values keep their types across a save and a load. An encrypted file is AES with a key made
    /// from the pass, and a digest that tells a wrong pass from a right one.
    /// </summary>
    public class ConfigFile : Reference
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("GDEC");
        private readonly Dictionary<string, Dictionary<string, object>> _values =
            new Dictionary<string, Dictionary<string, object>>();

        private class Entry
        {
            public string Section, Key, Type, Value;
        }

        public void SetValue(string section, string key, object value)
        {
            if (value == null)
            {
                if (_values.TryGetValue(section, out var keys)) keys.Remove(key);
                return;
            }

            if (!_values.ContainsKey(section)) _values[section] = new Dictionary<string, object>();
            _values[section][key] = value;
        }

        public object GetValue(string section, string key, object @default = null)
        {
            if (HasSectionKey(section, key)) return _values[section][key];
            if (@default == null) GD.PrintErr($"Couldn't find the given section \"{section}\" and key \"{key}\", and no default was given.");
            return @default;
        }

        public bool HasSectionKey(string section, string key) =>
            _values.TryGetValue(section, out var keys) && keys.ContainsKey(key);

        /// <summary>
        /// The layout is 4 magic bytes, a 16-byte IV and a 32-byte SHA-256 of the plain text, then
        /// the CBC cipher text. 4 + 16 + 32 = 52 is where loading finds the cipher. Godot's
        /// encrypted files use another layout, so neither reads the other's.
        /// </summary>
        public Error SaveEncryptedPass(string path, string password)
        {
            var entries = _values.SelectMany(s => s.Value.Select(k => new Entry
            {
                Section = s.Key, Key = k.Key,
                Type = k.Value.GetType().FullName + ", " + k.Value.GetType().Assembly.GetName().Name,
                Value = JsonConvert.SerializeObject(k.Value)
            }));
            var plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(entries));
            using (var aes = Aes.Create())
            {
                aes.Key = KeyFrom(password);
                var cipher = aes.EncryptCbc(plain, aes.IV);
                var real = ProjectSettings.GlobalizePath(path);
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(real));
                System.IO.File.WriteAllBytes(real, Magic.Concat(aes.IV).Concat(SHA256.HashData(plain)).Concat(cipher).ToArray());
            }

            return Error.Ok;
        }

        public Error LoadEncryptedPass(string path, string password)
        {
            var real = ProjectSettings.GlobalizePath(path);
            if (!System.IO.File.Exists(real)) return Error.FileNotFound;
            var data = System.IO.File.ReadAllBytes(real);
            if (data.Length < 52 || !data.Take(4).SequenceEqual(Magic)) return Error.FileUnrecognized;
            byte[] plain;
            try
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = KeyFrom(password);
                    plain = aes.DecryptCbc(data.Skip(52).ToArray(), data.Skip(4).Take(16).ToArray());
                }
            }
            catch (CryptographicException)
            {
                return Error.FileCorrupt;
            }

            if (!SHA256.HashData(plain).SequenceEqual(data.Skip(20).Take(32))) return Error.FileCorrupt;
            _values.Clear();
            foreach (var e in JsonConvert.DeserializeObject<List<Entry>>(Encoding.UTF8.GetString(plain)))
                SetValue(e.Section, e.Key, JsonConvert.DeserializeObject(e.Value, Type.GetType(e.Type)));
            return Error.Ok;
        }

        private static byte[] KeyFrom(string password) => SHA256.HashData(Encoding.UTF8.GetBytes(password ?? ""));
    }
}
