/*
 * Texture button that plays the shared click sound through the SoundPlayer autoload on every
 * press, loading the sound once when ready.
 */
using Godot;
using lanraro.scripts.autoload;
using C = lanraro.scripts.autoload.C;

namespace lanraro.scripts.fragments
{
    public class TextureButtonWithSound : TextureButton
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
