namespace MiteMex.Mobile.Helpers
{
    /// <summary>
    /// The state of the running app.
    /// </summary>
    public static class AppData
    {
        public static string CurrentUser { get; set; }
        public static bool IsSignedIn { get; set; }
    }
}
