// Stand-in for Microsoft App Center (+ Analytics, Crashes, Push) (telemetry/push service, not served):
// telemetry is written to standard error, custom properties are kept for reading back, and push
// notifications are delivered by the device through Push.Deliver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static IReadOnlyDictionary<string, object> lastCustomProperties = new Dictionary<string, object>();

        public static bool Configured { get; private set; }

        /// <summary>The properties of the last SetCustomProperties call; a cleared key has a null value.</summary>
        public static IReadOnlyDictionary<string, object> LastCustomProperties => lastCustomProperties;

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
        }

        public static void SetCustomProperties(CustomProperties customProperties)
        {
            lastCustomProperties = customProperties.Properties.ToDictionary(p => p.Key, p => p.Value);
        }
    }

    public class CustomProperties
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>What was set, by key; a cleared key has a null value.</summary>
        public IReadOnlyDictionary<string, object> Properties => properties;

        public CustomProperties Set(string key, bool value)
        {
            properties[key] = value;
            return this;
        }

        public CustomProperties Clear(string key)
        {
            properties[key] = null;
            return this;
        }
    }

    internal static class Telemetry
    {
        public static string Format(IDictionary<string, string> properties) =>
            properties == null || properties.Count == 0 ? "" : " {" + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")) + "}";
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            Console.Error.WriteLine($"[AppCenter.Analytics] {name}{Telemetry.Format(properties)}");
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Console.Error.WriteLine($"[AppCenter.Crashes] {exception?.GetType().FullName}: {exception?.Message?.Replace('\n', ' ')}{Telemetry.Format(properties)}");
    }
}

namespace Microsoft.AppCenter.Push
{
    public static class Push
    {
        public static event EventHandler<PushNotificationReceivedEventArgs> PushNotificationReceived;

        /// <summary>Device hook: a push notification arrives with the given custom data.</summary>
        public static void Deliver(IDictionary<string, string> customData) =>
            PushNotificationReceived?.Invoke(null, new PushNotificationReceivedEventArgs
            {
                CustomData = new Dictionary<string, string>(customData ?? new Dictionary<string, string>())
            });
    }

    public class PushNotificationReceivedEventArgs : EventArgs
    {
        public IDictionary<string, string> CustomData { get; set; }
    }
}
