/*
 * On ready, uses the Sound bus at -15 dB and mutes it unless the saved sound flag is true; missing
 * or unloaded settings also mute it.
 */
using Godot;
using lanraro.scripts.logic;
using C = lanraro.scripts.autoload.C;

namespace lanraro.scripts.autoload
{
    public class SoundPlayer : AudioPlayer
    {
        public override void _Ready()
        {
            var soundOn = ((bool?)Disk.Retrieve(key: C.SoundKey, section: C.AudioSection)).GetValueOrDefault();
            Bus = C.SoundBus;
            VolumeDb = C.SoundDefaultVolume;
            MuteBus(!soundOn);
        }
    }
}
