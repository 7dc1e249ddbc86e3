/*
 * Sets the font size from the current locale when the resource is set up for a scene. Codes are
 * matched exactly, so other codes such as "fr_FR" keep the stored size.
 */
namespace lanraro.scripts.fragments {
    using Godot;

    public class FontSizeChanger : DynamicFont {
        public override void _SetupLocalToScene() {
            base._SetupLocalToScene();
            switch (TranslationServer.GetLocale()) {
                case "ar":
                    Size = 14;
                    break;
                case "es":
                case "fr":
                    Size = 18;
                    break;
                case "ko":
                case "zh":
                case "zh_TW":
                    Size = 25;
                    break;
            }
        }
    }
}
