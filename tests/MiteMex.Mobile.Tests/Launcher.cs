using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using MiteMex.Api;
using MiteMex.Device;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiteMex.Mobile.Tests
{
    /// <summary>
    /// Starts the API stand-in once on a free loopback port, points the app at it, and launches the
    /// app on the Device with a device data folder of its own.
    /// </summary>
    internal static class Launcher
    {
        /// <summary>A device that has run this version before: no first-run page, no conversion.</summary>
        public const string Returning = "{\"VersionTracking.Versions\":\"1.2.0\"}";

        private static readonly string Api = StartApi();

        public static string DataFolder { get; private set; }

        /// <summary>Set by a test, cleared at each launch: how long the API takes to answer.</summary>
        public static TimeSpan Latency { get; set; }

        /// <summary>Set by a test, cleared at each launch: the status of an empty answer the API gives to every request (0: none).</summary>
        public static int FailWith { get; set; }

        public static string Storage => Api + "/blobs";

        public static Phone Launch(string preferences = Returning, string calendars = null, string deny = null)
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "mitemex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            if (preferences != null)
            {
                File.WriteAllText(Path.Combine(DataFolder, "preferences.json"), preferences);
            }

            Environment.SetEnvironmentVariable("MITEMEX_DEVICE_DATA", DataFolder);
            Environment.SetEnvironmentVariable("MITEMEX_DEVICE_CALENDARS", calendars);
            Environment.SetEnvironmentVariable("MITEMEX_DEVICE_DENY", deny);
            Latency = TimeSpan.Zero;
            FailWith = 0;
            return Phone.Launch();
        }

        /// <summary>The page on top: a modal, else the navigation page's current page.</summary>
        public static Page Top(this Phone phone)
        {
            return phone.OnMainThread(() =>
            {
                var navigation = Application.Current.MainPage.Navigation;
                return navigation.ModalStack.LastOrDefault() ?? navigation.NavigationStack.Last();
            });
        }

        private static string StartApi()
        {
            var app = ApiServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            app.Use(async (context, next) =>
            {
                await Task.Delay(Latency);
                if (FailWith == 0)
                {
                    await next();
                }
                else
                {
                    context.Response.StatusCode = FailWith;
                }
            });
            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Urls.First();
            Environment.SetEnvironmentVariable("MITEMEX_API_URI", address + "/api/");
            Environment.SetEnvironmentVariable("MITEMEX_STORAGE_URL", address + "/blobs");
            Environment.SetEnvironmentVariable("MITEMEX_DEVICE_LOCATION", null);
            return address;
        }
    }
}
