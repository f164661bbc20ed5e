// Stand-in for Xamarin.Essentials (the device, not served): Preferences kept in "preferences.json" in the
// device data folder, VersionTracking kept in Preferences, the last known location from
// MITEMEX_DEVICE_LOCATION.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MiteMex.Stubs;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object Sync = new object();
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static bool ContainsKey(string key) => Read().ContainsKey(key);

        public static void Remove(string key) => Update(values => values.Remove(key));

        public static string Get(string key, string defaultValue) =>
            Read().TryGetValue(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) =>
            bool.TryParse(Get(key, (string)null), out var value) ? value : defaultValue;

        public static int Get(string key, int defaultValue) =>
            int.TryParse(Get(key, (string)null), NumberStyles.Integer, Invariant, out var value) ? value : defaultValue;

        public static long Get(string key, long defaultValue) =>
            long.TryParse(Get(key, (string)null), NumberStyles.Integer, Invariant, out var value) ? value : defaultValue;

        public static double Get(string key, double defaultValue) =>
            double.TryParse(Get(key, (string)null), NumberStyles.Float, Invariant, out var value) ? value : defaultValue;

        public static DateTime Get(string key, DateTime defaultValue) =>
            long.TryParse(Get(key, (string)null), NumberStyles.Integer, Invariant, out var value) ? DateTime.FromBinary(value) : defaultValue;

        /// <summary>A null value removes the key.</summary>
        public static void Set(string key, string value) =>
            Update(values =>
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
            });

        public static void Set(string key, bool value) => Set(key, value.ToString());

        public static void Set(string key, int value) => Set(key, value.ToString(Invariant));

        public static void Set(string key, long value) => Set(key, value.ToString(Invariant));

        public static void Set(string key, double value) => Set(key, value.ToString("R", Invariant));

        public static void Set(string key, DateTime value) => Set(key, value.ToBinary().ToString(Invariant));

        private static Dictionary<string, string> Read()
        {
            lock (Sync)
            {
                var path = Settings.DataFile("preferences.json");
                return File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
            }
        }

        private static void Update(Action<Dictionary<string, string>> change)
        {
            lock (Sync)
            {
                var values = Read();
                change(values);
                File.WriteAllText(Settings.DataFile("preferences.json"), JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }
    }

    /// <summary>Each Track() call counts as one launch of the app; reading before any Track() tracks once.</summary>
    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";
        private static readonly object Sync = new object();
        private static bool tracked;
        private static bool firstLaunchEver;
        private static bool firstLaunchForCurrentVersion;
        private static string trackedVersion;

        /// <summary>The running app's version: the Android package's version name, else the entry assembly's.</summary>
        public static string CurrentVersion =>
            AppDomain.CurrentDomain.GetData("PackageVersionName") as string
            ?? Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3)
            ?? "1.0.0";

        public static bool IsFirstLaunchEver
        {
            get
            {
                EnsureTracked();
                return firstLaunchEver;
            }
        }

        public static void Track()
        {
            lock (Sync)
            {
                var version = CurrentVersion;
                var seen = Preferences.Get(VersionsKey, "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                firstLaunchEver = seen.Count == 0;
                firstLaunchForCurrentVersion = !seen.Contains(version);
                trackedVersion = version;
                tracked = true;
                if (firstLaunchForCurrentVersion)
                {
                    seen.Add(version);
                    Preferences.Set(VersionsKey, string.Join("|", seen));
                }
            }
        }

        public static bool IsFirstLaunchForVersion(string version)
        {
            EnsureTracked();
            return firstLaunchForCurrentVersion && version == trackedVersion;
        }

        private static void EnsureTracked()
        {
            lock (Sync)
            {
                if (!tracked)
                {
                    Track();
                }
            }
        }
    }

    public static class Geolocation
    {
        /// <summary>From MITEMEX_DEVICE_LOCATION; null when it is "none".</summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            if (Settings.IsDenied("Location"))
            {
                throw new PermissionException("Location permission was not granted.");
            }

            var location = Settings.Location();
            return Task.FromResult(location == null ? null : new Location(location.Value.Latitude, location.Value.Longitude));
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message)
            : base(message)
        {
        }
    }
}
