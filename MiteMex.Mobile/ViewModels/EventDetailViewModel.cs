/*
 * Shows a single event on the map. The id constructor loads the event detail in a background task
 * and sets IsMine by comparing the event's owner with the signed-in identifier. It enables
 * localization only when the event has an address and then moves the map there, and IsBusy is
 * cleared whether or not this succeeds. GetPinAsync builds one pin from the loaded detail. If the
 * base camera-idle handler calls it before the detail has arrived, the failure is caught and an
 * empty list comes back, so the handler stays subscribed and tries again on the next idle.
 */
using MiteMex.Mobile.Models;
using MiteMex.Mobile.Resx;
using MiteMex.Mobile.Utils;
using MiteMex.Mobile.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using EventDetail = MiteMex.Mobile.Models.EventDetail;

namespace MiteMex.Mobile.ViewModels
{
    public class EventDetailViewModel : BaseGMapViewModel
    {
        #region PrivateMembers
        private EventDetail eventDetail;
        private bool isMine;
        #endregion

        #region Constructors
        public EventDetailViewModel(Map map) : base(map)
        {
        }
        public EventDetailViewModel(int id, Map map) : this(map)
        {
            this.CurrentId = id;
            // The task is not awaited, so the constructor returns at once and the properties below
            // change later from a worker thread.
            Task.Run(async () =>
            {
                try
                {
                    this.EventDetail = await ApiHelper.GetEventDetailAsync(id);
                    // Compares the event's Owner with the identifier from AuthenticationHelper.
                    // Any exception here or earlier is reported and rethrown inside the task, and
                    // IsBusy is still cleared.
                    this.IsMine = this.EventDetail.Owner == await AuthenticationHelper.GetIdentifierAsync();
                    this.LocalizationEnabled = this.EventDetail.Address != null;
                    if (this.LocalizationEnabled)
                    {
                        // Keeps the current zoom radius when the map has a visible region,
                        // otherwise uses 100 km. Latitude and Longitude must have values whenever
                        // Address is set. The map moves on the main thread.
                        var region = MapSpan.FromCenterAndRadius(new Position(this.EventDetail.Address.Latitude.Value, this.EventDetail.Address.Longitude.Value), this.Map.VisibleRegion?.Radius ?? Distance.FromMeters(INITIAL_DISTANCE));
                        Device.BeginInvokeOnMainThread(() => this.Map.MoveToRegion(region));
                    }
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    throw;
                }
                finally { this.IsBusy = false; }
            });
        }
        #endregion
        #region Properties
        public EventDetail EventDetail
        {
            get => eventDetail;
            set { eventDetail = value; OnPropertyChanged(); }
        }

        public int CurrentId { get; }
        public bool IsMine
        {
            get => this.isMine;
            set { this.isMine = value; OnPropertyChanged(); }
        }
        #endregion

        #region Actions
        public async override Task<IList<Pin>> GetPinAsync()
        {
            var retVal = new List<Pin>();
            try
            {
                await Task.Delay(100);
                // Label is the event name, which the base class uses to skip duplicates. A null
                // Address makes this throw, and the catch then returns an empty list.
                retVal.Add(new Pin
                {
                    Icon = BitmapDescriptorFactory.FromView(new EventItemIconView()),
                    Label = this.EventDetail.Name,
                    Type = PinType.Place,
                    Address = this.EventDetail.Address.FullAddress,
                    Position = new Position(this.EventDetail.Address.Latitude.Value, this.EventDetail.Address.Longitude.Value)
                });
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
            return retVal;
        }

        /// <summary>
        /// Ignores the location and distance and returns the same single event pin.
        /// </summary>
        public async override Task<IList<Pin>> GetPinsFromCurrentLocationAsync(Location currentLocation, double distance)
        {
            return await this.GetPinAsync();
        }
        #endregion
    }
}
