/*
 * Home screen that requests the same XML URL as the end screen. It passes the result to a single
 * banner container with the featured image and link keys.
 */
using Godot;
using lanraro.scripts.autoload;
using System.Xml.Linq;
using System.Text;
using lanraro.scripts.autoload.preloader;
using lanraro.scripts.fragments;

namespace lanraro.scripts.scenes
{
	public class HomePage : MarginContainer
	{
		private BannerContainer bannerContainer;
		private HTTPRequest httpRequest;

		public override void _Ready()
		{
			bannerContainer = GetNode<BannerContainer>("VBoxContainer/HBoxContainer/BannerContainer");
			httpRequest = GetNode<HTTPRequest>("HTTPRequest");

			CreateHttpRequest("request_completed", "XmlRequestCompleted", C.BaseInfo.XmlUrl);
		}

		private void CreateHttpRequest(string signalName, string methodName, string requestUrl)
		{
			// The handler is connected before the request starts, and it is removed again if
			// Request does not return Ok.
			httpRequest.Connect(signalName, this, methodName);
			if (httpRequest.Request(requestUrl) == Error.Ok) return;
			httpRequest.Disconnect(signalName, this, methodName);
		}

		public void XmlRequestCompleted(int result, int responseCode, string[] headers, byte[] body)
		{
			// Only a 200 response disconnects the handler. Any other code leaves it connected.
			if (responseCode != 200)
				return;

			httpRequest.Disconnect("request_completed", this, "XmlRequestCompleted");

			var xml = XElement.Parse(Encoding.UTF8.GetString(body));

			bannerContainer.RequestAndLoadImage(xml, C.BaseInfo.XmlFeatImg, C.PlatformInfo.XmlFeatLink);
		}
	}
}
