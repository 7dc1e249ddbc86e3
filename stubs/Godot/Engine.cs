// Stand-in for Godot 3's C# API (not the engine): GD, Engine singletons, Thread, HTTPRequest,
// AudioServer and TranslationServer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Godot
{
    public static class GD
    {
        private static readonly object Output = new object();

        public static void Print(params object[] what)
        {
            lock (Output) Console.Out.WriteLine(string.Concat(what));
        }

        public static void PrintErr(params object[] what)
        {
            // Prefixes "ERROR: ", which Godot's printerr does not add.
            lock (Output) Console.Error.WriteLine("ERROR: " + string.Concat(what));
        }

        public static T Load<T>(string path) where T : class => ResourceLoader.Load<T>(path);

        public static Object InstanceFromId(ulong instanceId) => Object.FromId(instanceId);
    }

    public static class Engine
    {
        private static readonly Dictionary<string, Object> Singletons = new Dictionary<string, Object>();

        public static bool HasSingleton(string name) => Singletons.ContainsKey(name);

        /// <summary>
        /// A missing name gives null silently; Godot also prints an error.
        /// </summary>
        public static Object GetSingleton(string name) => Singletons.TryGetValue(name, out var s) ? s : null;

        /// <summary>
        /// Stand-in only: how the runner puts an Android plugin's stand-in in place.
        /// </summary>
        public static void RegisterSingleton(string name, Object instance)
        {
            if (instance == null) Singletons.Remove(name);
            else Singletons[name] = instance;
        }

        public static MainLoop GetMainLoop() => SceneTree.Current;
    }

    /// <summary>
    /// A real thread; startable again once WaitToFinish has joined it.
    /// </summary>
    public class Thread : Reference
    {
        private static int _active;
        private System.Threading.Thread _thread;
        private object _result;

        public enum Priority
        {
            Low,
            Normal,
            High
        }

        internal static int ActiveCount => _active;

        public Error Start(Object instance, string method, object userdata = null, Priority priority = Priority.Normal)
        {
            if (_thread != null)
            {
                GD.PrintErr("Thread already started.");
                return Error.AlreadyInUse;
            }

            System.Threading.Interlocked.Increment(ref _active);
            _thread = new System.Threading.Thread(() => _result = instance.Call(method, userdata));
            _thread.Start();
            return Error.Ok;
        }

        public object WaitToFinish()
        {
            if (_thread == null) return null;
            _thread.Join();
            _thread = null;
            System.Threading.Interlocked.Decrement(ref _active);
            return _result;
        }
    }

    /// <summary>
    /// A real HTTP GET in the background; "request_completed" comes in a frame step.
    /// </summary>
    public class HTTPRequest : Node
    {
        /// <summary>
        /// Requests time out after 30 seconds; Godot 3's HTTPRequest has no timeout by default.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient {Timeout = TimeSpan.FromSeconds(30)};
        private static int _inFlight;
        private bool _busy;

        public enum Result
        {
            Success = 0,
            CantConnect = 2,
            Timeout = 12
        }

        internal static int InFlight => _inFlight;

        /// <summary>
        /// customHeaders and sslValidateDomain are ignored, and every request is a GET.
        /// </summary>
        public Error Request(string url, string[] customHeaders = null, bool sslValidateDomain = true)
        {
            if (_busy) return Error.Busy;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.Scheme != "http" && uri.Scheme != "https")
            {
                GD.PrintErr($"Invalid URL for HTTPRequest: {url}");
                return Error.InvalidParameter;
            }

            _busy = true;
            System.Threading.Interlocked.Increment(ref _inFlight);
            Task.Run(async () =>
            {
                var result = Result.Success;
                var code = 0;
                var headers = new string[0];
                var body = new byte[0];
                try
                {
                    using (var response = await Client.GetAsync(uri))
                    {
                        code = (int) response.StatusCode;
                        headers = response.Headers.Concat(response.Content.Headers)
                            .Select(h => h.Key + ": " + string.Join(",", h.Value)).ToArray();
                        body = await response.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (TaskCanceledException)
                {
                    result = Result.Timeout;
                }
                catch (HttpRequestException)
                {
                    // Every HttpRequestException reports CantConnect, including name resolution
                    // and TLS failures, where Godot has separate results.
                    result = Result.CantConnect;
                }

                MessageQueue.Push(this, () =>
                {
                    _busy = false;
                    EmitSignal("request_completed", (int) result, code, headers, body);
                });
                System.Threading.Interlocked.Decrement(ref _inFlight);
            });
            return Error.Ok;
        }
    }

    public static class AudioServer
    {
        private static readonly List<(string Name, bool Mute)> Buses = new List<(string, bool)> {("Master", false)};

        public static int BusCount => Buses.Count;

        public static void SetBusCount(int amount)
        {
            while (Buses.Count > amount) Buses.RemoveAt(Buses.Count - 1);
            while (Buses.Count < amount) Buses.Add(("New Bus", false));
        }

        public static void AddBus(int atPosition = -1) =>
            Buses.Insert(atPosition < 0 ? Buses.Count : atPosition, ("New Bus", false));

        public static void SetBusName(int busIdx, string name) => Buses[busIdx] = (name, Buses[busIdx].Mute);

        public static int GetBusIndex(string busName) => Buses.FindIndex(b => b.Name == busName);

        public static void SetBusMute(int busIdx, bool enable)
        {
            if (busIdx < 0 || busIdx >= Buses.Count)
            {
                GD.PrintErr($"Invalid bus index {busIdx}.");
                return;
            }

            Buses[busIdx] = (Buses[busIdx].Name, enable);
        }

        public static bool IsBusMute(int busIdx) => busIdx >= 0 && busIdx < Buses.Count && Buses[busIdx].Mute;
    }

    public class Translation : Resource
    {
        private readonly Dictionary<string, string> _messages = new Dictionary<string, string>();

        public string Locale { get; set; } = "en";

        public void AddMessage(string srcMessage, string xlatedMessage) => _messages[srcMessage] = xlatedMessage;

        /// <summary>
        /// A missing message gives null here; Godot's Translation returns an empty string.
        /// </summary>
        public string GetMessage(string srcMessage) => _messages.TryGetValue(srcMessage, out var m) ? m : null;
    }

    public static class TranslationServer
    {
        private static readonly List<Translation> Translations = new List<Translation>();
        private static string _locale;

        /// <summary>
        /// The system's locale (LANG) until one is set: "en_US.UTF-8" gives "en_US".
        /// </summary>
        public static string GetLocale()
        {
            if (_locale != null) return _locale;
            var lang = (Environment.GetEnvironmentVariable("LC_ALL") ?? Environment.GetEnvironmentVariable("LANG") ?? "")
                .Split('.', '@')[0];
            return lang == "" || lang == "C" || lang == "POSIX" ? "en" : lang;
        }

        public static void SetLocale(string locale) => _locale = locale;

        public static void AddTranslation(Translation translation) => Translations.Add(translation);

        public static void Clear()
        {
            Translations.Clear();
            // Also forgets the set locale; Godot's clear only drops translations.
            _locale = null;
        }

        public static Collections.Array GetLoadedLocales() =>
            new Collections.Array(Translations.Select(t => (object) t.Locale).Distinct());

        public static string GetLocaleName(string locale)
        {
            try
            {
                return CultureInfo.GetCultureInfo(locale.Replace('_', '-')).EnglishName;
            }
            catch (CultureNotFoundException)
            {
                return locale;
            }
        }

        public static string Translate(string message)
        {
            var locale = GetLocale();
            foreach (var candidate in new[] {locale, locale.Split('_')[0]})
            {
                var found = Translations.Where(t => t.Locale == candidate).Select(t => t.GetMessage(message))
                    .FirstOrDefault(m => m != null);
                if (found != null) return found;
            }

            // Godot also accepts any translation whose first two letters match, so en_GB serves
            // en_US, and it then tries the fallback locale. Neither happens here.
            return message;
        }
    }
}
