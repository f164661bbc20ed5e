namespace MiteMex.Mobile.Resx
{
    using System.Globalization;
    using System.Reflection;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to AppResources.resx.
    /// </summary>
    internal class AppResources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("MiteMex.Mobile.Resx.AppResources", typeof(AppResources).GetTypeInfo().Assembly));

        internal static CultureInfo Culture { get; set; }

        internal static string AppName => ResourceManager.GetString("AppName", Culture);

        internal static string Menu => ResourceManager.GetString("Menu", Culture);

        internal static string Home => ResourceManager.GetString("Home", Culture);

        internal static string Events => ResourceManager.GetString("Events", Culture);

        internal static string Teachers => ResourceManager.GetString("Teachers", Culture);

        internal static string Favourites => ResourceManager.GetString("Favourites", Culture);

        internal static string Enter => ResourceManager.GetString("Enter", Culture);

        internal static string Exit => ResourceManager.GetString("Exit", Culture);

        internal static string PrivacyPolicy => ResourceManager.GetString("PrivacyPolicy", Culture);

        internal static string FirstRun_Welcome => ResourceManager.GetString("FirstRun_Welcome", Culture);

        internal static string EmptyFavouriteList => ResourceManager.GetString("EmptyFavouriteList", Culture);

        internal static string VersionUpdateContent => ResourceManager.GetString("VersionUpdateContent", Culture);

        internal static string NeedLocationTitle => ResourceManager.GetString("NeedLocationTitle", Culture);

        internal static string NeedLocationMessage => ResourceManager.GetString("NeedLocationMessage", Culture);

        internal static string NeedCalendarTitle => ResourceManager.GetString("NeedCalendarTitle", Culture);

        internal static string NeedCalendarMessage => ResourceManager.GetString("NeedCalendarMessage", Culture);

        internal static string ChooseCalendar => ResourceManager.GetString("ChooseCalendar", Culture);

        internal static string AddReminderSuccess => ResourceManager.GetString("AddReminderSuccess", Culture);

        internal static string Exception => ResourceManager.GetString("Exception", Culture);

        internal static string MSALError => ResourceManager.GetString("MSALError", Culture);

        internal static string Dismiss => ResourceManager.GetString("Dismiss", Culture);
    }
}
