// Replacement for Telerik UI for Xamarin's RadSideDrawer (outside UI library, not served): a Grid
// that always shows MainContent and lays DrawerContent over it, visible only while IsOpen.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>
    /// IsOpen changes here only when it is set: no swipe opens or closes the drawer, and the drawer
    /// appears without sliding, unlike the library's drawer.
    /// </summary>
    public class RadSideDrawer : Grid
    {
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create(
            nameof(MainContent), typeof(View), typeof(RadSideDrawer), null,
            propertyChanged: (b, o, n) => ((RadSideDrawer)b).Replace((View)o, (View)n, false));

        public static readonly BindableProperty DrawerContentProperty = BindableProperty.Create(
            nameof(DrawerContent), typeof(View), typeof(RadSideDrawer), null,
            propertyChanged: (b, o, n) => ((RadSideDrawer)b).Replace((View)o, (View)n, true));

        public static readonly BindableProperty DrawerLengthProperty = BindableProperty.Create(
            nameof(DrawerLength), typeof(double), typeof(RadSideDrawer), 0d,
            propertyChanged: (b, o, n) => ((RadSideDrawer)b).UpdateDrawer());

        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(
            nameof(IsOpen), typeof(bool), typeof(RadSideDrawer), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadSideDrawer)b).UpdateDrawer());

        public View MainContent
        {
            get => (View)GetValue(MainContentProperty);
            set => SetValue(MainContentProperty, value);
        }

        public View DrawerContent
        {
            get => (View)GetValue(DrawerContentProperty);
            set => SetValue(DrawerContentProperty, value);
        }

        public double DrawerLength
        {
            get => (double)GetValue(DrawerLengthProperty);
            set => SetValue(DrawerLengthProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        private void Replace(View oldView, View newView, bool drawer)
        {
            if (oldView != null)
            {
                Children.Remove(oldView);
            }

            if (newView == null)
            {
                return;
            }

            if (drawer)
            {
                newView.HorizontalOptions = LayoutOptions.Start;
                newView.IsVisible = IsOpen;
                Children.Add(newView);
                UpdateDrawer();
            }
            else
            {
                Children.Insert(0, newView);
            }
        }

        private void UpdateDrawer()
        {
            UiThread.Run(() =>
            {
                var drawer = DrawerContent;
                if (drawer != null)
                {
                    if (DrawerLength > 0)
                    {
                        drawer.WidthRequest = DrawerLength;
                    }

                    drawer.IsVisible = IsOpen;
                }
            });
        }
    }
}
