/*
 * Button that plays the shared click sound through the SoundPlayer autoload when pressed; the
 * sound is loaded once in _Ready.
 */
using Godot;
using lanraro.scripts.autoload;
using C = lanraro.scripts.autoload.C;

namespace lanraro.scripts.fragments
{
    public class ButtonWithSound : Button
    {
        private AudioStreamSample buttonClickSound;

        public override void _Ready()
        {
            buttonClickSound = ResourceLoader.Load<AudioStreamSample>(C.ButtonClickSound);
        }

        public override void _Pressed()
        {
            GetNode<SoundPlayer>(C.SoundPath).SetAndPlay(buttonClickSound);
        }
    }
}
