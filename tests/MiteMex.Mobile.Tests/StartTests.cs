/*
 * Drives the app through Launcher and the Phone's text commands to check start-up: the first-run
 * page, sign-in and sign-out, the side menu and the pages it opens, and translation under a device
 * culture. Each test reads the screen as text from Run or Screen and matches lines such as
 * "page:", "label:" or "alert:".
 */
using System.Globalization;
using System.IO;
using MiteMex.Device;
using MiteMex.Mobile.Droid;
using MiteMex.Mobile.Resx;
using MiteMex.Mobile.Utils;
using Xamarin.Forms;
using Xunit;

namespace MiteMex.Mobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchShowsFirstRunOverMainWithItsResources()
        {
            // Null preferences writes no preferences.json, so the device has no version record and
            // the app treats this as a first launch.
            var phone = Launcher.Launch(preferences: null);
            Assert.StartsWith("page: FirstRun", phone.Screen());
            Assert.True(phone.OnMainThread(() => Application.Current.Resources["TabHeaderItemTemplate"] is ControlTemplate));

            // Phone.Launch alone makes no new data folder and leaves the device variables as they
            // were, so this second launch expects the main page instead of first run.
            var screen = Phone.Launch().Screen();
            Assert.StartsWith("page: Main", screen);
            Assert.Contains("toolbar: Menu", screen);
            Assert.Contains("label: Teachers\nlabel: Events", screen);
            Assert.Contains("label: Favourites", screen);
        }

        [Fact]
        public void EnterSignsInAndExitSignsOutToFirstRun()
        {
            var phone = Launcher.Launch(preferences: null);
            Assert.StartsWith("page: Main", phone.Run("tap Enter"));
            // Sign-in is checked through the accounts the client holds: one after Enter, none
            // after Exit.
            Assert.Single(AuthenticationHelper.AuthenticationClient.GetAccountsAsync().Result);

            phone.Run("tap Menu");
            Assert.StartsWith("page: FirstRun", phone.Run("tap Exit"));
            Assert.Empty(AuthenticationHelper.AuthenticationClient.GetAccountsAsync().Result);
        }

        [Fact]
        public void SignInErrorShowsTheAlertAndLeavesFirstRun()
        {
            var phone = Launcher.Launch(preferences: null);
            // An unreadable token cache written before the first tap makes sign-in fail. The test
            // expects the alert and the first-run page, and expects a second Enter after
            // dismissing to reach the main page.
            File.WriteAllText(Path.Combine(Launcher.DataFolder, "msal-token-cache.json"), "not json");

            var screen = phone.Run("tap Enter");
            Assert.StartsWith("page: FirstRun", screen);
            Assert.Contains($"alert: Error: | {AppResources.MSALError} | [Dismiss]", screen);
            Assert.DoesNotContain("alert:", phone.Run("tap Dismiss"));
            Assert.StartsWith("page: Main", phone.Run("tap Enter"));
        }

        [Fact]
        public void SideMenuOpensClosesAndNavigates()
        {
            var phone = Launcher.Launch();
            Assert.Contains("item: Home\nitem: Events\nitem: Teachers\nitem: Favourites", phone.Run("tap Menu"));
            // A second tap on Menu closes the menu, so its items leave the screen.
            Assert.DoesNotContain("item: Home", phone.Run("tap Menu"));

            foreach (var (entry, page) in new[] { ("Events", "EventList"), ("Teachers", "TeacherList"), ("Favourites", "FavouriteList") })
            {
                phone.Run("tap Menu");
                Assert.StartsWith($"page: {page}", phone.Run($"tap {entry}"));
                Assert.DoesNotContain("item: Home", phone.Run("back"));
            }

            phone.Run("tap Menu");
            Assert.Contains($"opened: {Launcher.Storage}/privacy-policy.html", phone.Run("tap Privacy policy"));
        }

        [Fact]
        public void TextsAreTranslatedInTheDeviceCulture()
        {
            // The culture is set before the launch so the app sees it at start. The finally block
            // resets it so later tests run without it.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("es-MX");
            try
            {
                var phone = Launcher.Launch();
                Assert.IsType<Localize>(phone.OnMainThread(() => DependencyService.Get<ILocalize>()));
                Assert.Equal("es-MX", AppResources.Culture.Name);
                Assert.Equal("Teachers", new TranslateExtension { Text = "Teachers" }.ProvideValue(null));
                // A key with no resource comes back unchanged.
                Assert.Equal("NoSuchKey", new TranslateExtension { Text = "NoSuchKey" }.ProvideValue(null));
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }
    }
}
