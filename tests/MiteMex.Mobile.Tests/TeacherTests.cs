/*
 * Checks the teacher pages against the API that Launcher starts: paging of the list, the map tab
 * with its pins, icons and centre, the detail page with its bio, map and events, and following a
 * teacher. The map is reached through the page on top and its element named teacherMap. Favourites
 * are read back from the FavouriteTeachersV2 preference and from the custom properties last sent
 * to App Center.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter;
using MiteMex.Mobile.Models;
using MiteMex.Mobile.Resx;
using Newtonsoft.Json;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace MiteMex.Mobile.Tests
{
    public class TeacherTests
    {
        [Fact]
        public void TeachersArePagedPinnedAndOpen()
        {
            var phone = Launcher.Launch();
            // The first page holds 4 teachers, and one scroll loads the rest, giving 6.
            Assert.Contains("list: 4 items\nitem: Ana Sofía Hernández", phone.Run("tap Teachers"));
            Assert.Contains("list: 6 items", phone.Run("scroll"));

            // Tabs are named on screen by their code point text, and this one is expected to show
            // the map.
            var screen = phone.Run("tap U+F279");
            Assert.Contains("map: 4 pins\npin: Ana Sofía Hernández | Av. Francisco Sosa 202", screen);
            var map = (Map)phone.Top().FindByName("teacherMap");
            Assert.Equal(new Position(19.4326, -99.1332), map.VisibleRegion.Center);
            // The pin icon is decoded with SkiaSharp. A transparent corner and an opaque centre
            // show the shape is drawn on a clear background.
            using (var icon = SKBitmap.Decode(map.Pins[0].Icon.Stream))
            {
                Assert.Equal(0, icon.GetPixel(0, 0).Alpha);
                Assert.Equal(255, icon.GetPixel(icon.Width / 2, icon.Height / 2).Alpha);
            }

            // Returning to the list tab before tapping a name checks that the list still opens the
            // detail page.
            phone.Run("tap U+F302");
            Assert.StartsWith("page: TeacherDetail\ntitle: Ana Sofía Hernández", phone.Run("tap Ana Sofía Hernández"));
        }

        [Fact]
        public void PagingStopsAtTheFirstEmptyPage()
        {
            var phone = Launcher.Launch();
            phone.Run("tap Teachers");
            phone.Run("scroll");
            // The second scroll gets an empty page, so the count stays at 6. After that, the list
            // must no longer offer to load more.
            Assert.Contains("list: 6 items", phone.Run("scroll"));
            Assert.StartsWith("no list that loads more", phone.Run("scroll"));
        }

        [Fact]
        public void TeacherDetailShowsDataMapAndEvents()
        {
            var phone = Launcher.Launch();
            phone.Run("tap Teachers");
            var screen = phone.Run("tap Ana Sofía Hernández");
            Assert.Contains("label: Ana Sofía Hernández\nlabel: General Skills\nlabel: -\nlabel: Teacher Training", screen);
            // The bio is shown in a web view from storage, sized to 144 by its content.
            Assert.Contains($"web: {Launcher.Storage}/teachers-bio/md/1.html height 144", screen);
            Assert.Contains("map: 1 pins\npin: Ana Sofía Hernández", phone.Run("tap U+F279"));
            // With one teacher, the map is centred on that teacher's coordinates rather than the
            // list map's centre.
            Assert.Equal(new Position(19.3467, -99.1617), ((Map)phone.Top().FindByName("teacherMap")).VisibleRegion.Center);

            phone.Run("tap U+F302");
            screen = phone.Run("tap U+F073");
            Assert.StartsWith("page: EventList", screen);
            Assert.Contains("list: 3 items", screen);
        }

        [Fact]
        public void MapTabStaysDisabledWithoutCoordinates()
        {
            var phone = Launcher.Launch();
            phone.Run("tap Teachers");
            // A teacher without coordinates gets a disabled map tab, and tapping it leaves the
            // current tab selected.
            Assert.Contains("tab: U+F279 [disabled]", phone.Run("tap Lucía Ramírez Torres"));
            Assert.Contains("tab: U+F302 [selected]", phone.Run("tap U+F279"));

            phone.Run("back");
            phone.Run("back");
            phone.Run("tap Events");
            phone.Run("scroll");
            // The same rule holds for an event without coordinates, which is reached after the
            // second page of events loads.
            Assert.Contains("tab: U+F279 [disabled]", phone.Run("tap Retreat in the Oaxaca Valley"));
        }

        [Fact]
        public void FollowThenUnfollowLeavesFavouritesAsTheyWere()
        {
            var phone = Launcher.Launch();
            phone.Run("tap Teachers");
            phone.Run("tap Ana Sofía Hernández");

            phone.Run("tap U+F005");
            Assert.Equal(new[] { 1 }, Favourites().Select(t => t.Id));
            // Following sets a custom property named after the teacher id to true, and unfollowing
            // sets it to null.
            Assert.Equal(true, AppCenter.LastCustomProperties["Teacher1"]);

            phone.Run("tap U+F005");
            Assert.Empty(Favourites());
            Assert.Null(AppCenter.LastCustomProperties["Teacher1"]);
        }

        [Fact]
        public void FavouritesListFollowedTeachersOrSayThereAreNone()
        {
            var phone = Launcher.Launch();
            Assert.Contains($"label: {AppResources.EmptyFavouriteList}", phone.Run("tap Favourites"));

            var favourites = JsonConvert.SerializeObject(new[] { new Teacher { Id = 5, Name = "Mariana Flores Ortega" } });
            // A new Launch makes a fresh data folder. Here the favourites are stored as a JSON
            // string inside the preferences JSON, next to the version record.
            phone = Launcher.Launch(JsonConvert.SerializeObject(new Dictionary<string, string> { ["VersionTracking.Versions"] = "1.2.0", ["FavouriteTeachersV2"] = favourites }));
            var screen = phone.Run("tap Favourites");
            Assert.Contains("list: 1 items\nitem: Mariana Flores Ortega", screen);
            Assert.DoesNotContain(AppResources.EmptyFavouriteList, screen);
            Assert.StartsWith("page: TeacherDetail\ntitle: Mariana Flores Ortega", phone.Run("tap Mariana Flores Ortega"));
        }

        private static List<Teacher> Favourites()
        {
            // The "[]" default makes an absent key read as an empty list.
            return JsonConvert.DeserializeObject<List<Teacher>>(Preferences.Get("FavouriteTeachersV2", "[]"));
        }
    }
}
