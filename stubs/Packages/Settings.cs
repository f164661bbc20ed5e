// Stand-in helper (no package): reads the device settings from environment variables for the device stand-ins.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MiteMex.Stubs
{
    internal static class Settings
    {
        /// <summary>MITEMEX_DEVICE_DATA: the device's data folder, created when needed.</summary>
        public static string DataFile(string name)
        {
            var folder = Read("MITEMEX_DEVICE_DATA", Path.Combine(Path.GetTempPath(), "mitemex-device"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        /// <summary>MITEMEX_DEVICE_LOCATION: "lat,lon" (invariant); "none" means no known location.</summary>
        public static (double Latitude, double Longitude)? Location()
        {
            var value = Read("MITEMEX_DEVICE_LOCATION", "19.4326,-99.1332");
            if (value.Equals("none", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var parts = value.Split(',');
            var lat = double.Parse(parts[0], CultureInfo.InvariantCulture);
            var lon = double.Parse(parts[1], CultureInfo.InvariantCulture);
            return (lat, lon);
        }

        /// <summary>MITEMEX_DEVICE_DENY: comma-separated permission names the user denies.</summary>
        public static bool IsDenied(string permission) =>
            List("MITEMEX_DEVICE_DENY", "").Contains(permission, StringComparer.OrdinalIgnoreCase);

        /// <summary>MITEMEX_DEVICE_CALENDARS: comma-separated names; ":ro" marks a read-only calendar.</summary>
        public static IEnumerable<string> Calendars() => List("MITEMEX_DEVICE_CALENDARS", "Personal,Work");

        /// <summary>MITEMEX_ACCOUNT: the local account that signs in.</summary>
        public static string Account() => Read("MITEMEX_ACCOUNT", "b2c-local-user");

        private static string Read(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name)?.Trim();
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        private static IEnumerable<string> List(string name, string fallback) =>
            Read(name, fallback).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0);
    }
}
