// Stands in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: Init sets the Forms
// platform services (Android's main thread, timers, named sizes, opening addresses through an
// ACTION_VIEW intent), the device info, the system resources, and registers the renderers the
// loaded assemblies export.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>The activity given to Init.</summary>
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }

            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Internals.Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        private sealed class AndroidPlatformServices : IPlatformServices
        {
            private static readonly HttpClient Http = new HttpClient();
            /// <summary>
            /// Fixed sizes picked by the NamedSize index alone; this stub ignores targetElementType
            /// and useOldSizes, unlike Xamarin.Forms on Android, which takes them into account.
            /// </summary>
            private static readonly double[] NamedSizes = { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 };
            private readonly Handler handler = new Handler(Looper.MainLooper);

            public bool IsInvokeRequired => Looper.MyLooper() != Looper.MainLooper;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light in this stub, unlike Xamarin.Forms, which follows the device's night
            /// mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => handler.Post(action);

            public Ticker CreateTicker() => new AndroidTicker(handler);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
                }
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => NamedSizes[(int)size];

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync().ConfigureAwait(false);
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new FileStore();

            public void OpenUriAction(Uri uri)
            {
                var intent = new Intent(Intent.ActionView);
                intent.SetData(global::Android.Net.Uri.Parse(uri.AbsoluteUri));
                Context.StartActivity(intent);
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                handler.PostDelayed(() =>
                {
                    if (callback())
                    {
                        StartTimer(interval, callback);
                    }
                }, (long)interval.TotalMilliseconds);
            }

            public void QuitApplication()
            {
            }

            /// <summary>
            /// Always a zero size in this stub, whereas Xamarin.Forms measures the native view
            /// against the constraints.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }

        /// <summary>The app's private files (UriImageSource's cache), in a folder under the temp folder.</summary>
        private sealed class FileStore : IIsolatedStorageFile
        {
            private static readonly string Root = Path.Combine(Path.GetTempPath(), "mitemex-forms-store");

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));

            private static string Full(string path) => Path.Combine(Root, path);
        }

        /// <summary>Animation frames: a tick every 16 ms, on the main thread, while animations run.</summary>
        private sealed class AndroidTicker : Ticker
        {
            private readonly Handler handler;
            private Timer timer;

            public AndroidTicker(Handler handler)
            {
                this.handler = handler;
            }

            protected override void EnableTimer() => timer = new Timer(_ => handler.Post(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        private sealed class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed screen figures in this stub; Xamarin.Forms reads them from the device's
            /// display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey, Device.Styles.CaptionStyleKey })
                {
                    resources[key] = new Style(typeof(Label));
                }

                return resources;
            }
        }
    }
}
