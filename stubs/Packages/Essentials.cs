// Stand-in for Xamarin.Essentials (the device, not served): Preferences kept in "preferences.json" in the
// device data folder, VersionTracking kept in Preferences, the last known location from
// MITEMEX_DEVICE_LOCATION.
using System;
using System.Collections.Generic;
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

        public static bool ContainsKey(string key) => Read().ContainsKey(key);

        public static void Remove(string key) => Update(values => values.Remove(key));

        public static string Get(string key, string defaultValue) =>
            Read().TryGetValue(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) =>
            bool.TryParse(Get(key, (string)null), out var value) ? value : defaultValue;

        /// <summary>
        /// A null value is stored under the key, so ContainsKey stays true and Get returns null
        /// instead of the default; Xamarin.Essentials removes the key when the value set is null.
        /// </summary>
        public static void Set(string key, string value) => Update(values => values[key] = value);

        public static void Set(string key, bool value) => Set(key, value.ToString());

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

    /// <summary>Each Track() call counts as one launch of the app.</summary>
    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";
        private static string trackedVersion;

        public static bool IsFirstLaunchEver { get; private set; }

        /// <summary>The running app's version: the Android package's version name, else the entry assembly's.</summary>
        private static string CurrentVersion =>
            AppDomain.CurrentDomain.GetData("PackageVersionName") as string
            ?? Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3);

        public static void Track()
        {
            var version = CurrentVersion;
            var seen = Preferences.Get(VersionsKey, "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            IsFirstLaunchEver = seen.Count == 0;
            trackedVersion = seen.Contains(version) ? null : version;
            if (trackedVersion != null)
            {
                seen.Add(version);
                Preferences.Set(VersionsKey, string.Join("|", seen));
            }
        }

        /// <summary>True when this launch is the first one of that version, which is the current one.</summary>
        public static bool IsFirstLaunchForVersion(string version) => version == trackedVersion;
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
