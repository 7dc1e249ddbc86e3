/*
 * Runs the game against a local HTTP server that answers from an in-memory table of paths, status
 * codes and bodies. The tests check that the home page and the ending page show the served banner
 * images, that a failed or non-JPEG answer leaves a banner empty, and that taps reach the right
 * link or scene. Each test makes its own server on a free port, points the settings' XmlUrl at its
 * games.xml and then reloads the main menu before asserting.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.scenes;
using Xunit;

namespace lanraro.Tests
{
    /// <summary>
    /// The banners' feed and images from a small HTTP server on 127.0.0.1, where the settings' XmlUrl points.
    /// </summary>
    public class BannerTests : GameTest
    {
        private const string Banner = "HomePage/VBoxContainer/HBoxContainer/BannerContainer/";
        private const string Games = "Container/VBoxContainer/HBoxContainer/";
        private static readonly byte[] Jpeg = {0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, 0, 60, 0, 120, 1, 1, 0x11, 0, 0xFF, 0xD9};
        private readonly HttpListener _server = new HttpListener();
        private readonly Dictionary<string, (int Code, byte[] Body)> _files = new Dictionary<string, (int, byte[])>();
        private readonly string _url;

        public BannerTests()
        {
            // Port 0 lets the system pick a free loopback port; this listener is stopped at once
            // so that HttpListener can take the same port for the server.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            _url = $"http://127.0.0.1:{((IPEndPoint) port.LocalEndpoint).Port}/";
            port.Stop();
            _server.Prefixes.Add(_url);
            _server.Start();
            Task.Run(Serve);
            Feed("feat.jpg");
            // All three image paths serve the same bytes, so every banner that loads gets an image
            // of the same size.
            _files["feat.jpg"] = _files["game1.jpg"] = _files["game2.jpg"] = (200, Jpeg);
        }

        private async Task Serve()
        {
            while (_server.IsListening)
            {
                var context = await _server.GetContextAsync();
                // The request path without its leading slash is the key into _files. Any other
                // path gets 404 with an empty body, as "missing.jpg" does in the second test.
                var (code, body) = _files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out var file) ? file : (404, new byte[0]);
                context.Response.StatusCode = code;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Only the featured image varies between feeds; the two game images always point at
        /// game1.jpg and game2.jpg on this server.
        /// </summary>
        private void Feed(string featuredImage) => _files["games.xml"] = (200, Encoding.UTF8.GetBytes(
            $"<games><FeaturedImage>{_url}{featuredImage}</FeaturedImage><FeaturedLink>https://example.com/featured</FeaturedLink>" +
            $"<Game1Image>{_url}game1.jpg</Game1Image><Game1Link>https://example.com/game1</Game1Link>" +
            $"<Game2Image>{_url}game2.jpg</Game2Image><Game2Link>https://example.com/game2</Game2Link></games>"));

        private void StartOnFeed()
        {
            Start();
            var info = C.BaseInfo;
            // The settings are read, changed and assigned back, so the new URL holds whether
            // BaseInfo hands out a copy or the stored value. The main menu is loaded only after
            // this, so the menu it builds asks this server for the feed.
            info.XmlUrl = _url + "games.xml";
            C.BaseInfo = info;
            Load(C.PlatformInfo.MainMenuPath);
        }

        private Texture Image(string path) => Node<Sprite>(path + "AdImage").Texture;

        [Fact]
        public void TheHomePagesFeedGivesItsBannerTheJpegAndATapOpensItsStoreLink()
        {
            StartOnFeed();
            Assert.Equal(new Vector2(120, 60), Image(Banner).GetSize());
            // PrintedBy keeps only what the tap printed, so the featured link must come from the
            // tap and not from loading the page.
            Assert.Contains("[shell_open] https://example.com/featured", PrintedBy(() => Tap(Banner + "AdBox")));
        }

        [Fact]
        public void AnAnswerOtherThan200OrBytesThatArentAJpegLeaveTheBannerAsItWas()
        {
            _files["bad.jpg"] = (200, Encoding.ASCII.GetBytes("not a jpeg"));
            // Each pass rewrites the feed and restarts the game, so one test covers both a 404
            // answer and a 200 answer whose body is plain text.
            foreach (var image in new[] {"missing.jpg", "bad.jpg"})
            {
                Feed(image);
                StartOnFeed();
                Assert.Null(Image(Banner));
            }
        }

        [Fact]
        public void TheEndingPageFillsBothBannersAndItsBackButtonLoadsTheMainMenu()
        {
            StartOnFeed();
            Load(C.PlatformInfo.EndingPagePath);
            Assert.NotNull(Image(Games + "Game1Banner/"));
            Assert.NotNull(Image(Games + "Game2Banner/"));
            Tap("BackButton");
            Assert.IsType<MainMenu>(Tree.CurrentScene);
        }

        /// <summary>
        /// The server stops before the base Dispose, which restores the console and fails the test
        /// if "Exception:" was printed.
        /// </summary>
        public override void Dispose()
        {
            _server.Stop();
            base.Dispose();
        }
    }
}
