// Stand-in for Xamarin.Forms.GoogleMaps' Map (a map renderer, not served): a plain View that keeps
// its pins and visible region and raises CameraIdled as a map's camera does, once when the map is
// first shown (it has a parent and is visible) and after each MoveToRegion, on the main thread.
// As with the native map, MoveToRegion off the main thread throws.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public enum MapType
    {
        Street,
    }

    public class CameraIdledEventArgs : EventArgs
    {
    }

    public class Map : View
    {
        private bool shown;

        public event EventHandler<CameraIdledEventArgs> CameraIdled;

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion { get; private set; }

        public bool IsShowingUser { get; set; }

        public bool MyLocationEnabled { get; set; }

        public MapType MapType { get; set; }

        public bool HasZoomEnabled { get; set; }

        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            if (Device.IsInvokeRequired)
            {
                throw new InvalidOperationException("Not on the main thread");
            }

            VisibleRegion = mapSpan;
            RaiseCameraIdled();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            CheckShown();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsVisibleProperty.PropertyName)
            {
                CheckShown();
            }
        }

        private void CheckShown()
        {
            if (!shown && Parent != null && IsVisible)
            {
                shown = true;
                // Posted, so whoever builds the page has subscribed before the camera settles.
                Device.BeginInvokeOnMainThread(RaiseCameraIdled);
            }
        }

        private void RaiseCameraIdled()
        {
            CameraIdled?.Invoke(this, new CameraIdledEventArgs());
        }
    }
}
