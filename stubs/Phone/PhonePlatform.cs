// Part of the phone stand-in: what a phone's Xamarin.Forms platform hands the shared code. Pages are not
// drawn, so nothing here measures, animates or fetches images.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ralvoria.Model;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// The phone's main thread: one queue, run by the thread that drives the phone. Async void handlers
    /// report their start and end here, which tells when the app is idle.
    /// </summary>
    class MainThread : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        int operations;

        public int ThreadId { get; set; }

        public int Operations => Volatile.Read(ref operations);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
                Monitor.PulseAll(queue);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == ThreadId)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { done.Set(); } }, state);
            done.Wait();
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            Post(_ => { }, null);
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs the next queued piece of work, waiting up to <paramref name="wait"/> for one.
        /// </summary>
        public bool RunOne(TimeSpan wait)
        {
            (SendOrPostCallback callback, object state) work;
            lock (queue)
            {
                if (queue.Count == 0 && (wait <= TimeSpan.Zero || !Monitor.Wait(queue, wait) || queue.Count == 0))
                    return false;
                work = queue.Dequeue();
            }
            work.callback(work.state);
            return true;
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly MainThread main;
        readonly Action<string> show;
        readonly string dataFolder;

        public PlatformServices(MainThread main, Action<string> show, string dataFolder)
        {
            this.main = main;
            this.show = show;
            this.dataFolder = dataFolder;
        }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != main.ThreadId;

        /// <summary>
        /// A real platform reports the phone's light or dark theme; here the theme is always Light.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Always Android, whatever machine runs the phone, so Device.RuntimePlatform checks in
        /// shared code take the Android branch.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => main.Post(_ => action(), null);

        public Ticker CreateTicker() => new StillTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small or NamedSize.Caption => 12,
            NamedSize.Medium => 16,
            NamedSize.Large => 20,
            NamedSize.Subtitle => 18,
            NamedSize.Header => 22,
            NamedSize.Title => 24,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("the phone stand-in fetches no images");

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore(dataFolder);

        /// <summary>
        /// Xamarin.Forms opens the address on the phone; here the address is only passed to show as
        /// text.
        /// </summary>
        public void OpenUriAction(Uri uri) => show("open: " + uri.OriginalString);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => main.Post(__ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Real platforms measure the native control, but here every view asks for 0 by 0.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        /// <summary>
        /// Nothing is drawn, so animations never tick.
        /// </summary>
        class StillTicker : Ticker
        {
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }

    /// <summary>
    /// The app's own storage, a folder in the phone's data folder.
    /// </summary>
    class AppStore : IIsolatedStorageFile
    {
        readonly string root;

        public AppStore(string root) => this.root = root;

        string At(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(At(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(At(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(At(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(At(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(At(path), mode, access, share));
    }

    class PhoneScreenInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        /// <summary>
        /// These are fixed numbers, not the machine's screen: 360 by 640 scaled by 3 gives 1080 by
        /// 1920 pixels.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// A real platform fills this with its system styles, so a DynamicResource on a
        /// Device.Styles key stays unset here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Keeps Application.Properties in a file, so a login and the cached lists outlive a restart.
    /// </summary>
    class PropertiesFile : IDeserializer
    {
        readonly string path;

        public PropertiesFile(string path) => this.path = path;

        /// <summary>
        /// Xamarin.Forms stores properties with a DataContract serializer. Read back through
        /// Newtonsoft, a whole number returns as long and a nested object as JObject, not as the
        /// type that was saved.
        /// </summary>
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
            Task.FromResult<IDictionary<string, object>>(File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
                : new Dictionary<string, object>());

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The platform's loading dialog: shown over the current page without navigating.
    /// </summary>
    class LoadingDialog : ILoadingPageService
    {
        public ContentPage Page { get; private set; }

        public bool IsShown { get; private set; }

        public void InitLoadingPage(ContentPage loadingIndicatorPage = null) => Page = loadingIndicatorPage ?? Page;

        public void ShowLoadingPage() => IsShown = true;

        public void HideLoadingPage() => IsShown = false;
    }
}
