/*
 * Checks the conversion of stored favourites on the first launch of 1.2.0, and the heights of web
 * views as set from their content.
 */
using System.Linq;
using System.Threading;
using MiteMex.Device;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MiteMex.Mobile.Tests
{
    public class UpdateAndWebViewTests
    {
        [Fact]
        public void FirstLaunchOf120TurnsOldFavouritesIntoRecordsAndDropsUnknownIds()
        {
            // The old key holds ids only. The conversion fills in names and drops id 99.
            var phone = Launcher.Launch("{\"VersionTracking.Versions\":\"1.1.0\",\"FavouriteTeachers\":\"[1,99,5]\"}");
            Assert.StartsWith("page: Main", phone.Screen());
            Assert.False(Preferences.ContainsKey("FavouriteTeachers"));
            var favourites = JsonConvert.DeserializeObject<Models.Teacher[]>(Preferences.Get("FavouriteTeachersV2", null));
            Assert.Equal(new[] { (1, "Ana Sofía Hernández"), (5, "Mariana Flores Ortega") }, favourites.Select(t => (t.Id, t.Name)));

            // The conversion runs only on the first launch of the version. A key set again
            // afterwards survives a relaunch, and the converted list stays at 2.
            Preferences.Set("FavouriteTeachers", "[2]");
            Phone.Launch();
            Assert.True(Preferences.ContainsKey("FavouriteTeachers"));
            Assert.Equal(2, JsonConvert.DeserializeObject<Models.Teacher[]>(Preferences.Get("FavouriteTeachersV2", null)).Length);
        }

        [Fact]
        public void WebViewHeightFollowsItsContentAndLinksOpenOutside()
        {
            var phone = Launcher.Launch();
            phone.Run("tap Events");
            Assert.Contains($"web: {Launcher.Storage}/events-description/md/1.html height 696 [transparent]", phone.Run("tap Fundamentals Workshop in Coyoacán"));
            Assert.Contains("opened: https://www.portal.example/events/1", phone.Run("link https://www.portal.example/events/1"));
        }

        [Fact]
        public void EachWebViewGetsItsOwnHeightOfAtLeast100()
        {
            var phone = Launcher.Launch();
            var bio = phone.OnMainThread(() => new Xamarin.Forms.WebView { Source = Launcher.Storage + "/teachers-bio/md/1.html" });
            var webView = phone.OnMainThread(() => new Xamarin.Forms.WebView { Source = Launcher.Storage + "/teachers-bio/md/99.html" });
            phone.OnMainThread(() => Platform.GetRenderer(bio));
            phone.OnMainThread(() => Platform.GetRenderer(webView));
            // Heights start negative until the content is measured, so the loop polls for up to 50
            // × 100 ms = 5 s.
            for (var i = 0; i < 50 && (webView.HeightRequest < 0 || bio.HeightRequest < 0); i++)
            {
                Thread.Sleep(100);
            }

            // Each view gets its own height. The bio measures 144, and the other view gets the
            // minimum of 100.
            Assert.Equal((144, 100), (bio.HeightRequest, webView.HeightRequest));
        }
    }
}
