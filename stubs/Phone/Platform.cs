// Stand-in for Forms' Android platform: the services Forms asks of its host, the system
// resources, and the store that keeps Application.Properties between starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop;

        public PlatformServices(MainLoop mainLoop)
        {
            loop = mainLoop;
        }

        public bool IsInvokeRequired => !loop.IsMainThread;
        /// <summary>
        /// Always dark in this stub; the Android platform reports the theme the device is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;
        public string RuntimePlatform => Device.Android;
        public Action OnQuit { get; set; }

        public void BeginInvokeOnMainThread(Action action) => loop.Post(action);
        public Ticker CreateTicker() => new LoopTicker(loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// Throws in this stub, while Forms on Android returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on this phone");
        /// <summary>
        /// Only prints the URI; Forms on Android hands it to the system to open.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("open uri: " + uri);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => loop.StartTimer(interval, callback);
        public void QuitApplication() => OnQuit?.Invoke();

        /// <summary>
        /// Nothing is drawn, so every view measures the same.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        class LoopTicker : Ticker
        {
            readonly MainLoop loop;
            Timer timer;

            public LoopTicker(MainLoop mainLoop)
            {
                loop = mainLoop;
            }

            protected override void EnableTimer() => timer = new Timer(_ => loop.Post(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Keeps the app's string properties in a JSON file in its data folder.
    /// </summary>
    public class PropertyStore : IDeserializer
    {
        static string FilePath => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(FilePath))
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)))
                    result[pair.Key] = pair.Value;
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            // Values that are not strings are dropped and lost at the next start, while Forms also
            // keeps numbers, booleans and other serializable values.
            var strings = properties.Where(p => p.Value is string).ToDictionary(p => p.Key, p => (string)p.Value);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(strings));
            return Task.CompletedTask;
        }
    }
}
