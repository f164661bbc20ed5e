/*
 * Builds the app at launch: sign-in state, version history, UI language and a main page inside a
 * navigation bar. On start it attaches a push handler that opens the event a payload names, then
 * starts App Center.
 */
using System;
using System.Globalization;
using MiteMex.Mobile.Resx;
using MiteMex.Mobile.Utils;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Push;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiteMex.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Static so the push handler can reach it; if it is null when a notification arrives, the
        /// exception is reported rather than thrown.
        /// </summary>
        internal static NavigationService NavigationService { get; set; }

        public App()
        {
            InitializeComponent();
            InitializeSignInState();

            try
            {
                VersionTracking.Track();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // Falls back to the device culture when no ILocalize service is registered.
            AppResources.Culture = DependencyService.Get<ILocalize>()?.GetCurrentCultureInfo() ?? CultureInfo.CurrentCulture;

            MainPage = new NavigationPage(new Views.Main())
            {
                BarBackgroundColor = (Color)Current.Resources["Primary"]
            };
        }

        protected override void OnStart()
        {
            // Attaches the handler only while App Center is unconfigured, so a repeated start does
            // not add it twice.
            if (!AppCenter.Configured)
            {
                Push.PushNotificationReceived += async (sender, e) =>
                {
                    try
                    {
                        if (e.CustomData.ContainsKey("EventId"))
                        {
                            // A payload value such as "42" opens event 42; a non-numeric value
                            // throws and is reported below.
                            await NavigationService.HandleEventNotificationAsync(Convert.ToInt32(e.CustomData["EventId"]));
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                };
            }

            AppCenter.Start("android=<android-app-secret>;ios=<ios-app-secret>",
                typeof(Analytics), typeof(Crashes), typeof(Push));
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
