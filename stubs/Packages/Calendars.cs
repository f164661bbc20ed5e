// Stand-in for Plugin.Calendars (the device, not served): the device's calendars come from
// MITEMEX_DEVICE_CALENDARS (":ro" marks a read-only one); added events are kept with their calendar's
// name in "calendar-events.json" in the device data folder and read back by GetEventsAsync.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MiteMex.Stubs;
using Newtonsoft.Json;
using Plugin.Calendars.Abstractions;

namespace Plugin.Calendars.Abstractions
{
    public class Calendar
    {
        public string Name { get; set; }
        public bool CanEditEvents { get; set; }
    }

    public class CalendarEvent
    {
        public string Name { get; set; }
        public bool AllDay { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Location { get; set; }
        public IList<CalendarEventReminder> Reminders { get; set; }
    }

    public class CalendarEventReminder
    {
        public CalendarReminderMethod Method { get; set; }
        public TimeSpan TimeBefore { get; set; }
    }

    public enum CalendarReminderMethod
    {
        Default
    }
}

namespace Plugin.Calendars
{
    public static class CrossCalendars
    {
        public static CalendarsImplementation Current { get; } = new CalendarsImplementation();
    }

    public class CalendarsImplementation
    {
        private static readonly object Sync = new object();

        /// <summary>The device's calendars.</summary>
        public Task<IList<Calendar>> GetCalendarsAsync() =>
            Task.FromResult<IList<Calendar>>(Settings.Calendars().Select(entry =>
            {
                var readOnly = entry.EndsWith(":ro", StringComparison.OrdinalIgnoreCase);
                var name = readOnly ? entry.Substring(0, entry.Length - 3) : entry;
                return new Calendar { Name = name, CanEditEvents = !readOnly };
            }).ToList());

        /// <summary>Adds the event to an editable calendar of the device.</summary>
        public async Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            // Finds the device calendar by name, whereas Plugin.Calendars identifies calendars by
            // their external ID.
            var deviceCalendar = (await GetCalendarsAsync()).FirstOrDefault(c => c.Name == calendar?.Name)
                ?? throw new ArgumentException($"No calendar \"{calendar?.Name}\" on this device.", nameof(calendar));
            if (!deviceCalendar.CanEditEvents)
            {
                throw new ArgumentException($"Calendar \"{deviceCalendar.Name}\" is read-only.", nameof(calendar));
            }

            lock (Sync)
            {
                var saved = Read();
                // Always appends a new event and never updates one, unlike Plugin.Calendars, which
                // updates an event that already has an external ID and assigns an ID to a new one.
                saved.Add(new SavedEvent { Calendar = deviceCalendar.Name, Event = calendarEvent });
                File.WriteAllText(Settings.DataFile("calendar-events.json"), JsonConvert.SerializeObject(saved, Formatting.Indented));
            }
        }

        /// <summary>The events saved in the calendar, oldest first.</summary>
        public Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar)
        {
            lock (Sync)
            {
                return Task.FromResult<IList<CalendarEvent>>(Read().Where(s => s.Calendar == calendar.Name).Select(s => s.Event).ToList());
            }
        }

        private static List<SavedEvent> Read()
        {
            var path = Settings.DataFile("calendar-events.json");
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<List<SavedEvent>>(File.ReadAllText(path)) ?? new List<SavedEvent>()
                : new List<SavedEvent>();
        }

        private class SavedEvent
        {
            public string Calendar { get; set; }
            public CalendarEvent Event { get; set; }
        }
    }
}
