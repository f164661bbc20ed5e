/*
 * Supplies events for a map page in two modes: all events, or one teacher's events when built with
 * a teacher id. Each constructor sets up a load-on-demand collection whose loader fetches the next
 * page, and starts a background fetch of the first page. Both paths take page numbers from the
 * shared _currentPage counter, so each request asks for a different page. The pin methods pick the
 * teacher or the general endpoints by whether _teacherId is positive, and turn each event's
 * address into a map pin.
 */
using MiteMex.Mobile.Models;
using MiteMex.Mobile.Utils;
using MiteMex.Mobile.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using EventDetail = MiteMex.Mobile.Models.EventDetail;
using static Microsoft.AppCenter.Crashes.Crashes;

namespace MiteMex.Mobile.ViewModels
{

    public class EventListViewModel : BaseGMapViewModel
    {
        /// <summary>
        /// Zero selects the general endpoints; only the teacher constructor sets a positive value.
        /// </summary>
        private readonly int _teacherId = 0;

        public EventListViewModel(Map map) : base(map)
        {
            Events = new ListViewLoadOnDemandCollection(cancelationToken =>
            {
                try
                {
                    // The on-demand callback is synchronous, so it blocks until the page arrives
                    // and then returns the items directly.
                    var result = Task.Run(async () => await ApiHelper.GetEventsAsync(Interlocked.Increment(ref _currentPage) - 1)).GetAwaiter().GetResult();
                    // An empty page sets HasMoreItems to false.
                    HasMoreItems = result.Any();
                    return result;
                }
                catch (Exception e)
                {
                    TrackError(e);
                    // On failure the error is reported and the loader returns null instead of
                    // items.
                    return null;
                }
            });

            // Fetches the first page in the background and shares _currentPage with the on-demand
            // loader; the list's items change on the main thread. IsBusy is cleared before the map is
            // centred, also when the request fails.
            Task.Run(async () =>
            {
                try
                {
                    foreach (var item in await ApiHelper.GetEventsAsync(Interlocked.Increment(ref _currentPage) - 1))
                        Device.BeginInvokeOnMainThread(() => Events.Add(item));
                }
                catch (Exception e)
                {
                    TrackError(e);
                }
                IsBusy = false;

                await InitMapAsync();
            });
        }
        /// <summary>
        /// Unlike the general constructor, this one centres the map only when the first page loads
        /// without error, and it clears IsBusy after that attempt.
        /// </summary>
        public EventListViewModel(Map map, int teacherId) : base(map)
        {
            _teacherId = teacherId;

            Events = new ListViewLoadOnDemandCollection(cancelationToken =>
            {
                try
                {
                    // Blocks on the teacher request with the same page arithmetic as the general
                    // loader.
                    var result = ApiHelper.GetTeacherEventsAsync(teacherId, Interlocked.Increment(ref _currentPage) - 1).GetAwaiter().GetResult();
                    HasMoreItems = result.Any();
                    return result;
                }
                catch (Exception e)
                {
                    TrackError(e);
                    return null;
                }
            });

            Task.Run(async () =>
            {
                try
                {
                    var result = await ApiHelper.GetTeacherEventsAsync(teacherId, Interlocked.Increment(ref _currentPage) - 1);
                    foreach (var item in result)
                        Device.BeginInvokeOnMainThread(() => Events.Add(item));

                    await InitMapAsync();
                }
                catch (Exception e)
                {
                    TrackError(e);
                }
                IsBusy = false;
            });
        }



        public ListViewLoadOnDemandCollection Events { get; set; }

        private bool _hasMoreItems = true;
        public bool HasMoreItems
        {
            get { return _hasMoreItems; }
            set
            {
                _hasMoreItems = value;
                OnPropertyChanged(nameof(HasMoreItems));

            }
        }
        /// <summary>
        /// Interlocked.Increment returns the new value and the code subtracts one, so with a start
        /// of 1 the first request gets page 1 and leaves 2. The next request then gets page 2,
        /// whichever path makes it.
        /// </summary>
        private int _currentPage = 1;

        /// <summary>
        /// Asks for events within distance of the location, passing longitude before latitude, and
        /// gives each event a pin with an EventItemIconView icon. An event without coordinates
        /// throws at .Value, which ends the loop, and the pins made before it are still returned.
        /// </summary>
        public async override Task<IList<Pin>> GetPinsFromCurrentLocationAsync(Location currentLocation, double distance)
        {
            List<Pin> retVal = new List<Pin>();
            try
            {
                IEnumerable<EventDetail> data = null;
                if (_teacherId > 0)
                    data = await ApiHelper.GetEventsByTeacherAndPositionAsync(_teacherId, currentLocation.Longitude, currentLocation.Latitude, distance);
                else
                    data = await ApiHelper.GetEventsByPositionAsync(currentLocation.Longitude, currentLocation.Latitude, distance);
                foreach (var item in data)
                {
                    retVal.Add(new Pin()
                    {
                        Icon = BitmapDescriptorFactory.FromView(new EventItemIconView()),
                        Label = item.Name,
                        Type = PinType.Place,
                        Position = new Position(item.Address.Latitude.Value, item.Address.Longitude.Value)
                    });
                }
            }
            catch (Exception e)
            {
                TrackError(e);
            }
            return retVal;

        }

        /// <summary>
        /// Same as the location query but for every geo event, and it also sets each pin's Address.
        /// On any error the pins built so far are returned.
        /// </summary>
        public async override Task<IList<Pin>> GetPinAsync()
        {
            List<Pin> retVal = new List<Pin>();
            try
            {
                IEnumerable<Event> data = null;
                if (_teacherId > 0)
                    data = await ApiHelper.GetGeoEventsForTeacherAsync(_teacherId);
                else
                    data = await ApiHelper.GetGeoEventsAsync();
                foreach (var item in data)
                {
                    retVal.Add(new Pin()
                    {
                        Icon = BitmapDescriptorFactory.FromView(new EventItemIconView()),
                        Label = item.Name,
                        Type = PinType.Place,
                        Position = new Position(item.Address.Latitude.Value, item.Address.Longitude.Value),
                        Address = item.Address.FullAddress
                    });
                }
            }
            catch (Exception e)
            {
                TrackError(e);
            }
            return retVal;

        }


        /// <summary>
        /// Keeps the map's current visible radius, or INITIAL_DISTANCE metres when there is no
        /// visible region yet. It does nothing when no location is available, and the map moves on
        /// the main thread.
        /// </summary>
        private async Task InitMapAsync()
        {
            var currentLocation = await CurrentLocationAsync();
            if (currentLocation != null)
                Device.BeginInvokeOnMainThread(() => Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                        new Position(currentLocation.Latitude, currentLocation.Longitude),
                                    Map.VisibleRegion?.Radius ?? Distance.FromMeters(INITIAL_DISTANCE))
                        , true));
        }
    }
}
