/*
 * Base class for map view models. The constructor subscribes to the map's CameraIdled event. While
 * the map has no pins, each idle asks the subclass's GetPinAsync for pins and adds them, and the
 * handler unsubscribes once any pin is shown. Pins are skipped when their Label is already on the
 * map. CurrentLocationAsync checks the location permission and returns the last known device
 * location, or null when permission isn't granted or the lookup fails.
 */
using MiteMex.Mobile.Models;
using MiteMex.Mobile.Resx;
using MiteMex.Mobile.Utils;
using MiteMex.Mobile.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace MiteMex.Mobile.ViewModels
{
    public abstract class BaseGMapViewModel : LogoutViewModel
    {
        /// <summary>
        /// EventDetailViewModel passes this to Distance.FromMeters as its fallback radius, so the
        /// value is read as meters.
        /// </summary>
        internal const int INITIAL_DISTANCE = 100000; // 100km default
        #region PrivateMembers
        protected readonly Map Map;
        private ObservableCollection<Pin> _pinCollection = new ObservableCollection<Pin>();
        private bool _localizationEnabled = true;
        #endregion

        #region Constructors
        protected BaseGMapViewModel(Map map) : base(true)
        {
            this.Map = map;
            this.Map.CameraIdled += Map_CameraIdled;
        }
        #endregion

        #region Properties
        public ObservableCollection<Pin> PinCollection
        {
            get => _pinCollection;
            set
            {
                _pinCollection = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Null when CurrentLocationAsync gives no location.
        /// </summary>
        public async Task<Position?> GetMyPosition()
        {
            var myLocation = await CurrentLocationAsync();
            return myLocation == null ? (Position?)null : new Position(myLocation.Latitude, myLocation.Longitude);
        }

        public bool LocalizationEnabled
        {
            get => _localizationEnabled;
            set
            {
                _localizationEnabled = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// A pin whose Label matches one already on the map is skipped, so of two different pins
        /// with the same label only the first is shown.
        /// </summary>
        public async Task UpdatePinsOnMapAsync()
        {
            var pins = await this.GetPinAsync();
            foreach (var pin in pins)
            {
                if (this.Map.Pins.Any(p => p.Label == pin.Label)) continue;
                this.Map.Pins.Add(pin);
            }
        }
        public abstract Task<IList<Pin>> GetPinsFromCurrentLocationAsync(Location currentLocation, double distance);
        public abstract Task<IList<Pin>> GetPinAsync();
        protected async Task<Location> CurrentLocationAsync()
        {
            try
            {
                // The callback passed to PermissionManager shows the localized need-location
                // alert, and only a Granted result goes on to read a location.
                var mRetVal = await PermissionManager.CheckPermission(async () => await Application.Current.MainPage.DisplayAlert(AppResources.NeedLocationTitle, AppResources.NeedLocationMessage, "OK"), Permission.Location);
                if (mRetVal == PermissionStatus.Granted)
                {
                    // Returns the cached last known fix without requesting a new one;
                    // Xamarin.Essentials gives null when no fix is cached.
                    return await Geolocation.GetLastKnownLocationAsync();
                }
            }
            catch (Exception e)
            {
                // A PermissionException is dropped without reporting, while any other error goes
                // to App Center Crashes; in both cases the method falls through to return null.
                if (e is PermissionException) { }
                else
                {
                     Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                }
            }
            return null;
        }

        private void UpdatePinsOnMap(IList<Pin> pins)
        {
            foreach (var pin in pins)
            {
                if (this.Map.Pins.Any(p => p.Label == pin.Label)) continue;
                this.Map.Pins.Add(pin);
            }
        }
        #endregion

        #region EventHandlers
        private async void Map_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            // The pin load runs only while the map is empty. The handler unsubscribes once pins are
            // on the map, so a camera move before the data has loaded tries again.
            if (this.Map.Pins.Count == 0)
            {
                UpdatePinsOnMap(await this.GetPinAsync());
                // Unsubscribes only when this pass added pins, so an empty or failed load leaves
                // the handler in place for the next idle.
                if (this.Map.Pins.Count > 0) this.Map.CameraIdled -= Map_CameraIdled;
            }
        }
        #endregion

    }
}
