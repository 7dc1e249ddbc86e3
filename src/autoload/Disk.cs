/*
 * Keeps one encrypted ConfigFile in static state, with the device's unique ID as its password, and
 * exposes static save and read calls. _Ready must run before them. If loading fails with any error
 * other than a missing file, Save does nothing and Retrieve returns null.
 */
using Godot;
using C = lanraro.scripts.autoload.C;

namespace lanraro.scripts.autoload
{
    public class Disk : Node
    {
        private static ConfigFile _config;
        private static Error _response;

        public override void _Ready()
        {
            _config = new ConfigFile();
            _response = _config.LoadEncryptedPass(C.SettingsPath, OS.GetUniqueId());
            // Only a missing file triggers defaults: music and sound start on, the file is
            // written, then reloaded so _response reflects the new file.
            if (_response != Error.FileNotFound) return;
            _config.SetValue(section: C.AudioSection, key: C.MusicKey, value: true);
            _config.SetValue(section: C.AudioSection, key: C.SoundKey, value: true);
            _config.SaveEncryptedPass(C.SettingsPath, OS.GetUniqueId());
            _response = _config.LoadEncryptedPass(C.SettingsPath, OS.GetUniqueId());
        }

        public static void Save(string section, string key, object value)
        {
            if (_response != Error.Ok) return;
            _config.SetValue(section: section, key: key, value: value);
            // Every Save rewrites the whole file.
            _config.SaveEncryptedPass(C.SettingsPath, OS.GetUniqueId());
        }

        public static object Retrieve(string section, string key)
        {
            return _response == Error.Ok && _config.HasSectionKey(section, key)
                ? _config.GetValue(section: section, key: key)
                : null;
        }

        public static bool HasSectionKey(string section, string key)
        {
            return _config.HasSectionKey(section, key);
        }
    }
}
