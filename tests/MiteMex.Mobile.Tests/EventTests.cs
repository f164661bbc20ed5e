/*
 * Drives the app end to end through a phone from Launcher.Launch, sending text commands such as
 * "tap", "scroll", "back" and "push" to Run and checking the text screen it returns ("list: N
 * items", "page: …", "toast: …"). Some tests reach past the screen: they read the top page's named
 * views or BindingContext, build a view model and map on the main thread, or read saved events
 * back through CrossCalendars. Launcher's static Latency and FailWith are set after launch to slow
 * or fail the requests that later commands cause.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using MiteMex.Mobile.Resx;
using MiteMex.Mobile.ViewModels;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace MiteMex.Mobile.Tests
{
    public class EventTests
    {
        [Fact]
        public void EventsArePagedPinnedAndOpen()
        {
            var phone = Launcher.Launch();
            Assert.Contains("list: 4 items\nitem: Fundamentals Workshop in Coyoacán | Av. Hidalgo 289", phone.Run("tap Events"));
            // One scroll takes the list from 4 to 7 items, three more than the first page.
            Assert.Contains("list: 7 items", phone.Run("scroll"));
            Assert.Contains("map: 4 pins", phone.Run("tap U+F279"));

            phone.Run("tap U+F302");
            Assert.StartsWith("page: EventDetail\ntitle: Outdoor Class in Chapultepec", phone.Run("tap Outdoor Class in Chapultepec"));
        }

        [Fact]
        public void EventDetailShowsDataTeachersAndMap()
        {
            var phone = Launcher.Launch();
            phone.Run("tap Events");
            var screen = phone.Run("tap Fundamentals Workshop in Coyoacán");
            Assert.Contains("item: Ana Sofía Hernández\nitem: Mariana Flores Ortega", screen);
            Assert.Contains("label: 13 Feb 2027\nlabel: Casa de Cultura Jesús Reyes Heroles", screen);
            Assert.Contains($"web: {Launcher.Storage}/events-description/md/1.html", screen);
            Assert.Contains("map: 1 pins\npin: Fundamentals Workshop in Coyoacán", phone.Run("tap U+F279"));
            var map = (Map)phone.Top().FindByName("eventMap");
            // Position declares no Equals of its own, so Assert.Equal compares the two structs
            // field by field, and both doubles must match exactly.
            Assert.Equal(new Position(19.35, -99.162), map.VisibleRegion.Center);

            phone.Run("tap U+F302");
            Assert.StartsWith("page: TeacherDetail\ntitle: Ana Sofía Hernández", phone.Run("tap Ana Sofía Hernández"));
        }

        [Fact]
        public void EventPinComesWhenTheCameraSettlesBeforeTheDetailLoads()
        {
            var phone = Launcher.Launch();
            // Latency is set after launch so the requests that follow lag by half a second, while
            // MoveToRegion raises CameraIdled at once; the pin must still arrive later.
            Launcher.Latency = TimeSpan.FromMilliseconds(500);
            // Built on the main thread because Map.MoveToRegion throws anywhere else; the view
            // model is not kept, and only the map it was given is watched.
            var map = phone.OnMainThread(() =>
            {
                var shown = new Map();
                new EventDetailViewModel(1, shown);
                shown.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(19.4326, -99.1332), Distance.FromMeters(1000)));
                return shown;
            });
            // Polls for up to 50 × 100 ms, about five seconds, and stops as soon as any pin
            // appears.
            for (var i = 0; i < 50 && map.Pins.Count == 0; i++)
            {
                Thread.Sleep(100);
            }

            Assert.Equal("Fundamentals Workshop in Coyoacán", Assert.Single(map.Pins).Label);
        }

        [Fact]
        public void FailedFirstPageLeavesTheListsEmptyAndNotBusy()
        {
            var phone = Launcher.Launch();
            phone.Run("tap Teachers");
            phone.Run("tap Ana Sofía Hernández");
            // FailWith is 503 from here on, so each screen reached below must come up empty and
            // must not be left busy.
            Launcher.FailWith = 503;
            foreach (var command in new[] { "tap U+F073", "back", "back", "back", "tap Events", "back", "tap Teachers" })
            {
                var screen = phone.Run(command);
                // Split gives whole lines, so only a line that is exactly "busy" fails this check.
                Assert.DoesNotContain("busy", screen.Split('\n'));
                // Back screens are exempt from the empty-list check, and every other command must
                // show "list: 0 items".
                Assert.True(command == "back" || screen.Contains("list: 0 items"), screen);
            }
        }

        [Fact]
        public void PickedCalendarGetsAnAllDayEventWithADayReminder()
        {
            var phone = OpenEvent();
            Assert.Contains("sheet: Choose a calendar | [Personal] [Work] [Exit]", phone.Run("tap U+F271"));
            Assert.Contains($"toast: {string.Format(AppResources.AddReminderSuccess, "Outdoor Class in Chapultepec", "Work")}", phone.Run("tap Work"));

            var saved = Saved().Single();
            Assert.Equal("Work", saved.Key);
            var added = saved.Value.Single();
            Assert.True(added.AllDay);
            // An all-day event ends at the next midnight, one day after it starts.
            Assert.Equal((new DateTime(2027, 5, 2), new DateTime(2027, 5, 3)), (added.Start, added.End));
            Assert.Equal("Jardín de la Tercera Edad", added.Location);
            Assert.Equal(TimeSpan.FromDays(1), added.Reminders.Single().TimeBefore);

            // Opening the sheet again and choosing Exit must add nothing: the total across all
            // calendars stays at one.
            phone.Run("tap U+F271");
            Assert.DoesNotContain("toast:", phone.Run("tap Exit"));
            Assert.Single(Saved().SelectMany(calendar => calendar.Value));
        }

        [Fact]
        public void OneEditableCalendarIsUsedWithoutAsking()
        {
            // Of the two calendars, only Personal lacks the ":ro" suffix; the toast comes on the
            // first tap and the event lands in Personal.
            var phone = OpenEvent("Holidays:ro,Personal");
            Assert.Contains("toast: ", phone.Run("tap U+F271"));
            Assert.Equal("Personal", Saved().Single().Key);
        }

        [Fact]
        public void DeniedCalendarPermissionSavesNothing()
        {
            var phone = OpenEvent(deny: "Calendar");
            Assert.Contains($"alert: {AppResources.NeedCalendarTitle} | {AppResources.NeedCalendarMessage} | [OK]", phone.Run("tap U+F271"));
            Assert.DoesNotContain("toast:", phone.Run("tap OK"));
            Assert.Empty(Saved());
        }

        [Fact]
        public void PushWithEventIdOpensThatEventAndWithoutItNothing()
        {
            var phone = Launcher.Launch();
            Assert.StartsWith("page: Main", phone.Run("push Title=Hello"));
            // An EventId that is not a number must not crash the app.
            Assert.DoesNotContain("crash:", phone.Run("push EventId=first"));
            Assert.StartsWith("page: EventDetail\ntitle: Outdoor Class in Chapultepec", phone.Run("push EventId=4"));
        }

        [Fact]
        public void NearbyPinsAreThoseWithinTheDistance()
        {
            var phone = Launcher.Launch();
            var here = new Location(19.43, -99.13);
            var culture = CultureInfo.CurrentCulture;
            // German culture writes decimals with a comma, so the distance work below runs under
            // that number format; the old culture is put back in finally because the setting stays
            // on this thread.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                phone.Run("tap Teachers");
                var teachers = (TeacherListViewModel)phone.Top().BindingContext;
                Assert.Equal(new[] { "Ana Sofía Hernández", "Mariana Flores Ortega" }, teachers.GetPinsFromCurrentLocationAsync(here, 10000).Result.Select(p => p.Label));

                phone.Run("back");
                phone.Run("tap Events");
                var events = (EventListViewModel)phone.Top().BindingContext;
                // The same point and distance give three event pins, and a distance of 100 gives
                // none.
                Assert.Equal(3, events.GetPinsFromCurrentLocationAsync(here, 10000).Result.Count);
                Assert.Empty(events.GetPinsFromCurrentLocationAsync(here, 100).Result);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Launches with the optional calendars and denied permissions passed to Launcher, then
        /// opens the Outdoor Class in Chapultepec detail from the event list.
        /// </summary>
        private static MiteMex.Device.Phone OpenEvent(string calendars = null, string deny = null)
        {
            var phone = Launcher.Launch(calendars: calendars, deny: deny);
            phone.Run("tap Events");
            phone.Run("tap Outdoor Class in Chapultepec");
            return phone;
        }

        /// <summary>
        /// Reads every calendar's events keyed by calendar name and keeps only calendars that hold
        /// at least one event, so an empty result means nothing was saved; two calendars sharing a
        /// name would make ToDictionary throw.
        /// </summary>
        private static Dictionary<string, IList<CalendarEvent>> Saved()
        {
            return CrossCalendars.Current.GetCalendarsAsync().Result
                .ToDictionary(calendar => calendar.Name, calendar => CrossCalendars.Current.GetEventsAsync(calendar).Result)
                .Where(calendar => calendar.Value.Count > 0).ToDictionary(calendar => calendar.Key, calendar => calendar.Value);
        }
    }
}
