// Replacement for Telerik UI for Xamarin's RadBusyIndicator (outside UI library, not served): a
// Grid holding Content and BusyContent; Content is visible while IsBusy is false, BusyContent
// while it is true. The animation properties only take style values; nothing is drawn.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>
    /// This stub offers two animation values, while the library's AnimationType has more.
    /// </summary>
    public enum AnimationType
    {
        Animation1,
        Animation2,
    }

    public class RadBusyIndicator : Grid
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(
            nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), false,
            propertyChanged: (b, o, n) => ((RadBusyIndicator)b).Update());

        public static readonly BindableProperty ContentProperty = BindableProperty.Create(
            nameof(Content), typeof(View), typeof(RadBusyIndicator), null,
            propertyChanged: (b, o, n) => ((RadBusyIndicator)b).Replace((View)o, (View)n));

        public static readonly BindableProperty BusyContentProperty = BindableProperty.Create(
            nameof(BusyContent), typeof(View), typeof(RadBusyIndicator), null,
            propertyChanged: (b, o, n) => ((RadBusyIndicator)b).Replace((View)o, (View)n));

        public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(
            "AnimationType", typeof(AnimationType), typeof(RadBusyIndicator), AnimationType.Animation1);

        public static readonly BindableProperty AnimationContentHeightRequestProperty = BindableProperty.Create(
            "AnimationContentHeightRequest", typeof(double), typeof(RadBusyIndicator), -1d);

        public static readonly BindableProperty AnimationContentWidthRequestProperty = BindableProperty.Create(
            "AnimationContentWidthRequest", typeof(double), typeof(RadBusyIndicator), -1d);

        public static readonly BindableProperty AnimationContentColorProperty = BindableProperty.Create(
            "AnimationContentColor", typeof(Color), typeof(RadBusyIndicator), Color.Default);

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public View BusyContent
        {
            get => (View)GetValue(BusyContentProperty);
            set => SetValue(BusyContentProperty, value);
        }

        private void Replace(View oldView, View newView)
        {
            if (oldView != null)
            {
                Children.Remove(oldView);
            }

            if (newView != null)
            {
                Children.Add(newView);
            }

            Update();
        }

        private void Update()
        {
            UiThread.Run(() =>
            {
                if (Content != null)
                {
                    Content.IsVisible = !IsBusy;
                }

                if (BusyContent != null)
                {
                    BusyContent.IsVisible = IsBusy;
                }
            });
        }
    }
}
