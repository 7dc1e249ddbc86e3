/*
 * Shows a banner that downloads its picture over HTTP and opens a store link when pressed. _Ready
 * finds the child nodes and puts a blinking shader on the panel. RequestAndLoadImage then reads
 * the image and store URLs from an XML element and starts the download. ImageRequestCompleted
 * replaces the shader with the decoded JPEG once a 200 response arrives.
 */
namespace lanraro.scripts.fragments {
    using System.Xml.Linq;
    using Godot;

    public class BannerContainer : PanelContainer {
        private string gameStoreUrl;
        private string gameImageUrl;
        private Sprite imageHolder;
        private HTTPRequest httpRequest;
        private Button adButton;
        private ShaderMaterial blinkingShader;

        public override void _Ready() {
            blinkingShader = GD.Load<ShaderMaterial>("res://shaders/BlinkingBanner.tres");
            imageHolder = GetNode<Sprite>("AdImage");
            adButton = GetNode<Button>("AdBox");
            adButton.Connect("pressed", this, nameof(OnAdboxPressed));
            httpRequest = GetNode<HTTPRequest>("HTTPRequest");
            Material = blinkingShader;
        }

        /// <summary>
        /// A missing tag leaves its URL null, and a null store URL makes later presses do nothing.
        /// </summary>
        public void RequestAndLoadImage(XElement xml, string xmlImageUrlTag, string xmlStoreUrlTag) {
            gameStoreUrl = xml.Element(xmlStoreUrlTag)?.Value;
            gameImageUrl = xml.Element(xmlImageUrlTag)?.Value;

            CreateHttpRequest("request_completed", nameof(ImageRequestCompleted), gameImageUrl);
        }

        /// <summary>
        /// The handler is connected only for this request and dropped at once if the request cannot
        /// start, so a later call can connect it again.
        /// </summary>
        private void CreateHttpRequest(string signalName, string methodName, string requestUrl) {
            httpRequest.Connect(signalName, this, methodName);
            
            if (httpRequest.Request(requestUrl) != Error.Ok) {
                httpRequest.Disconnect(signalName, this, methodName);
            }
        }

        public void ImageRequestCompleted(int result, int responseCode, string[] headers, byte[] body) {
            // Disconnected first, so every completed request, successful or not, leaves the signal
            // free for the next call.
            httpRequest.Disconnect("request_completed", this, nameof(ImageRequestCompleted));
            if (responseCode != 200) {
                return;
            }
            
            // The blinking stops on any 200 response, even if the body then fails to decode as
            // JPEG and no image is shown.
            Material = null;
            var image = new Image();
            if (image.LoadJpgFromBuffer(body) != Error.Ok) {
                return;
            }
            
            var texture = new ImageTexture();
            texture.CreateFromImage(image);
            imageHolder.Texture = texture;
        }

        public void OnAdboxPressed() {
            
            if (gameStoreUrl != null) {
                OS.ShellOpen(gameStoreUrl);
            }
        }
    }
}
