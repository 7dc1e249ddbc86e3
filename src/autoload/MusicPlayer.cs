/*
 * On ready, routes playback to the Music bus and mutes it unless the saved music flag is true; a
 * missing flag means muted.
 */
using lanraro.scripts.logic;

namespace lanraro.scripts.autoload
{
    public class MusicPlayer : AudioPlayer
    {
        public override void _Ready()
        {
            var musicOn = ((bool?) Disk.Retrieve(C.AudioSection, C.MusicKey)).GetValueOrDefault();
            Bus = C.MusicBus;
            MuteBus(!musicOn);
        }
    }
}
