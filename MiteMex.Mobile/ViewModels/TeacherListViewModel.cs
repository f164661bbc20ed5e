/*
 * Backs a teacher list that loads pages on demand and a map whose pins are teacher photos. The
 * constructor wires a Telerik load-on-demand collection to a shared page counter. It then loads
 * the first page on a background task, clears the busy flag and centres the map. The counter is
 * advanced with Interlocked, so the background load and the on-demand callback each get a distinct
 * page number. Pin lookups, by position or for all geolocated teachers, turn each teacher's
 * thumbnail into a round map icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telerik.XamarinForms.DataControls.ListView;
using MiteMex.Mobile.Utils;
using System.Threading.Tasks;
using Xamarin.Forms.GoogleMaps;
using FFImageLoading;
using FFImageLoading.Transformations;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiteMex.Mobile.ViewModels
{
    public class TeacherListViewModel : BaseGMapViewModel
    {
        /// <summary>
        /// Next page to request; each fetch takes the current value and moves it up by one.
        /// </summary>
        private int _currentPage = 1;
        private bool _hasMoreItems = true;
        
        public TeacherListViewModel(Xamarin.Forms.GoogleMaps.Map map) : base(map)
        {
            // Runs when the list needs more rows and blocks on the async call until the page
            // arrives. After the first load, the first request here takes the counter from 2 to 3
            // and asks for page 2. An empty page sets HasMoreItems to false; on error, the
            // callback tracks it and returns null.
            Teachers = new ListViewLoadOnDemandCollection(cancelationToken =>
            {
                try
                {
                    var retVal = ApiHelper.GetTeachersAsync(Interlocked.Increment(ref _currentPage) - 1).ConfigureAwait(true).GetAwaiter().GetResult();
                    HasMoreItems = retVal.Any();
                    return retVal;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    return null;
                }
            });
            // The first page is fetched in the background so the constructor returns at once; it
            // uses page 1 and leaves the counter at 2. The list's items change on the main thread.
            Task.Run(async () =>
            {
                try
                {
                    var teachers = await ApiHelper.GetTeachersAsync(Interlocked.Increment(ref _currentPage) - 1);
                    foreach (var teacher in teachers)
                    {
                        // Each teacher is posted to the main thread as its own add.
                        Device.BeginInvokeOnMainThread(() => Teachers.Add(teacher));
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
                // Runs after both success and failure of the first load, because the catch above
                // swallows the error.
                IsBusy = false;
                await InitMapAsync();
            });
        }

        public ListViewLoadOnDemandCollection Teachers { get; set; }

        public bool HasMoreItems
        {
            get { return _hasMoreItems; }
            set
            {
                _hasMoreItems = value;
                OnPropertyChanged(nameof(HasMoreItems));
            }
        }
        
        public override async Task<IList<Pin>> GetPinsFromCurrentLocationAsync(Location currentLocation, double distance)
        {
            var retVal = new List<Pin>();
            try
            {
                // Icons are loaded one teacher at a time. A failure on any teacher, including a
                // missing latitude or longitude that makes .Value throw, ends the loop and returns
                // the pins already built.
                var teachers = await ApiHelper.GetTeachersByPositionAsync(currentLocation.Longitude,
                    currentLocation.Latitude, distance);
                foreach (var teacher in teachers)
                {
                    retVal.Add(new Pin
                    {
                        Icon = BitmapDescriptorFactory.FromStream(await ImageService.Instance.LoadUrl(teacher.Thumb)
                            .Transform(new CircleTransformation()).AsPNGStreamAsync()),
                        Label = teacher.Name,
                        Type = PinType.Place,
                        Position = new Position(teacher.MainLocation.Latitude.Value,
                            teacher.MainLocation.Longitude.Value)
                    });
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return retVal;
        }
        public override async Task<IList<Pin>> GetPinAsync()
        {
            var retVal = new List<Pin>();
            try
            {
                // Builds pins the same way as the position search, but for all geolocated teachers
                // and with the main address set on each pin.
                var teachers = await ApiHelper.GetGeoTeachersAsync();
                foreach (var teacher in teachers)
                {
                    retVal.Add(new Pin
                    {
                        Icon = BitmapDescriptorFactory.FromStream(await ImageService.Instance.LoadUrl(teacher.Thumb)
                            .Transform(new CircleTransformation()).AsPNGStreamAsync()),
                        Label = teacher.Name,
                        Type = PinType.Place,
                        Position = new Position(teacher.MainLocation.Latitude.Value,
                            teacher.MainLocation.Longitude.Value),
                        Address = teacher.MainLocation.FullAddress
                    });
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Centres the map on the user, keeping the current visible radius or falling back to
        /// INITIAL_DISTANCE (100 km).
        /// </summary>
        private async Task InitMapAsync()
        {
            // When no location is available, the map is left where it is.
            var currentLocation = await CurrentLocationAsync();
            if (currentLocation != null)
            {
                // The map move goes through the main thread because this runs on the background
                // task. When VisibleRegion is null, the fallback distance is used instead.
                Device.BeginInvokeOnMainThread(() => Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(currentLocation.Latitude, currentLocation.Longitude), Map.VisibleRegion?.Radius ?? Distance.FromMeters(INITIAL_DISTANCE)), true));
            }
        }
    }
}
