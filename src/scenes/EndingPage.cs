/*
 * End screen that fetches an XML document from a configured URL and gives it to two banner
 * containers. Each container gets its own image and link keys. The back button returns to the main
 * menu through the Preloader autoload.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.autoload.preloader;
using System.Xml.Linq;
using System.Text;
using lanraro.scripts.fragments;

namespace lanraro.scripts.scenes
{
	public class EndingPage : Control
	{
		private BannerContainer banner1Container;
		private BannerContainer banner2Container;
		private HTTPRequest httpRequest;

		private TextureButton backButton;

		public override void _Ready()
		{
			banner1Container = GetNode<BannerContainer>("Container/VBoxContainer/HBoxContainer/Game1Banner");
			banner2Container = GetNode<BannerContainer>("Container/VBoxContainer/HBoxContainer/Game2Banner");
			httpRequest = GetNode<HTTPRequest>("HTTPRequest");

			backButton = GetNode<TextureButton>("BackButton");

			backButton.Connect("pressed", this, "LoadMainMenu");
			httpRequest.Connect("request_completed", this, "XmlRequestCompleted");
			// When Request returns Ok, the completion handler stays connected for the response. On
			// any other result the handler is removed right away.
			if (httpRequest.Request(C.BaseInfo.XmlUrl) == Error.Ok) return;
			httpRequest.Disconnect("request_completed", this, "XmlRequestCompleted");
		}

		private void LoadMainMenu() => GetNode<Preloader>("/root/Preloader").LoadScene(C.PlatformInfo.MainMenuPath);

		public void XmlRequestCompleted(int result, int responseCode, string[] headers, byte[] body)
		{
			// A non-200 response returns early without disconnecting, so the handler stays
			// attached and nothing is retried here.
			if (responseCode != 200) return;

			httpRequest.Disconnect("request_completed", this, "XmlRequestCompleted");

			// The body is decoded as UTF-8, and Parse throws if the text is not well-formed XML.
			var xml = XElement.Parse(Encoding.UTF8.GetString(body));

			banner1Container.RequestAndLoadImage(xml, C.BaseInfo.XmlImg1, C.PlatformInfo.XmlLink1);
			banner2Container.RequestAndLoadImage(xml, C.BaseInfo.XmlImg2, C.PlatformInfo.XmlLink2);
		}
	}
}
