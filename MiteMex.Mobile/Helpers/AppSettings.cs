/*
 * Settings stored in Xamarin.Essentials Preferences, each under its property's own name, so they
 * outlive restarts; an unset e-mail reads as the empty DefaultString and an unset sign-in flag
 * reads as false.
 */
using Xamarin.Essentials;

namespace MiteMex.Mobile.Helpers
{
    /// <summary>
    /// Settings kept on the device between launches.
    /// </summary>
    public static class AppSettings
    {
        public const string AnonymousUser = "anonymous";
        public const string DefaultString = "";

        public static string UserEmail
        {
            get => Preferences.Get(nameof(UserEmail), DefaultString);
            set => Preferences.Set(nameof(UserEmail), value);
        }

        public static bool IsSignedIn
        {
            get => Preferences.Get(nameof(IsSignedIn), false);
            set => Preferences.Set(nameof(IsSignedIn), value);
        }
    }
}
