/*
 * Shows one teacher's details and location on a map. The id constructor loads the detail in the
 * background and decides whether it belongs to the signed-in user. It enables localization only
 * when both coordinates exist and then moves the map there. Both pin methods return the same
 * single pin, showing the teacher's thumbnail cropped to a circle.
 */
using MiteMex.Mobile.Models;
using MiteMex.Mobile.Utils;
using FFImageLoading;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using static Microsoft.AppCenter.Crashes.Crashes;

namespace MiteMex.Mobile.ViewModels
{

    public class TeacherDetailViewModel : BaseGMapViewModel
    {
        private TeacherDetail teacherDetail;
        bool isMine;
        public TeacherDetailViewModel(Map map) : base(map)
        {

        }
        public TeacherDetailViewModel(int id, Map map) : this(map)
        {
            CurrentId = id;
            Task.Run(async () =>
            {

                try
                {
                    TeacherDetail = await ApiHelper.GetTeacherDetailAsync(id);
                    // UserId is used when present, otherwise Owner, and is compared with the
                    // signed-in identifier.
                    IsMine = (TeacherDetail.UserId ?? TeacherDetail.Owner) == await AuthenticationHelper.GetIdentifierAsync();

                    LocalizationEnabled = TeacherDetail.MainLocation.Latitude.HasValue && TeacherDetail.MainLocation.Longitude.HasValue;

                    // The map move runs on the main thread, keeping the visible radius or falling
                    // back to INITIAL_DISTANCE metres.
                    if (LocalizationEnabled)
                        Device.BeginInvokeOnMainThread(() => Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(TeacherDetail.MainLocation.Latitude.Value, TeacherDetail.MainLocation.Longitude.Value), Map.VisibleRegion?.Radius ?? Distance.FromMeters(INITIAL_DISTANCE)), true));

                }
                catch (Exception e)
                {
                    TrackError(e);
                    // The rethrow ends the background task with the error, and the finally block
                    // still clears IsBusy.
                    throw;
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        public TeacherDetail TeacherDetail { get => teacherDetail; set
            {
                teacherDetail = value;
                OnPropertyChanged(nameof(TeacherDetail));
            }
        }

        public int CurrentId { get; }
        public bool IsMine
        {
            get => isMine;
            set
            {
                isMine = value;
                OnPropertyChanged(nameof(IsMine));

            }
        }

        /// <summary>
        /// If TeacherDetail has not loaded or lacks coordinates, the exception is tracked and an
        /// empty list is returned.
        /// </summary>
        public async override Task<IList<Pin>> GetPinAsync()
        {
            List<Pin> retVal = new List<Pin>();
            try
            {
                await Task.Delay(100);
                retVal.Add(new Pin()
                {
                    Icon = BitmapDescriptorFactory.FromStream(
                        await ImageService.Instance.LoadUrl(TeacherDetail.Thumb)
                        .Transform(new FFImageLoading.Transformations.CircleTransformation())
                        .AsPNGStreamAsync()),
                    Label = TeacherDetail.Name,
                    Type = PinType.Place,
                    Address = TeacherDetail.MainLocation.FullAddress,
                    Position = new Position(TeacherDetail.MainLocation.Latitude.Value, TeacherDetail.MainLocation.Longitude.Value)
                });
            }
            catch (Exception e)
            {
                TrackError(e);
            }
            return retVal;
        }

        /// <summary>
        /// Location and distance are ignored; the result is always the teacher's own pin.
        /// </summary>
        public async override Task<IList<Pin>> GetPinsFromCurrentLocationAsync(Xamarin.Essentials.Location currentLocation, double distance)
        {
            return await GetPinAsync();
        }
    }
}
