using MiteMex.Mobile.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiteMex.Mobile
{
    public partial class App : Application
    {
        /// <summary>
        /// Runs in the constructor after InitializeComponent.
        /// </summary>
        private void InitializeSignInState()
        {
            AppData.CurrentUser = AppSettings.UserEmail;

            // Only the anonymous or default email means signed out; any other stored value counts
            // as signed in. Both flags are kept equal.
            if (AppData.CurrentUser == AppSettings.AnonymousUser
                || AppData.CurrentUser == AppSettings.DefaultString)
            {
                /// Update sign in state and view
                AppSettings.IsSignedIn = false;
                AppData.IsSignedIn = false;
            }
            else
            {
                /// Update sign in state and view
                AppSettings.IsSignedIn = true;
                AppData.IsSignedIn = true;
            }

            Resources.Add("DataTemplate", new DataTemplate(LoadTabHeaderItemTemplate));
        }

        /// <summary>
        /// Runs for each tab header, reading Primary and Awesome from the resources loaded above;
        /// a missing key throws.
        /// </summary>
        private View LoadTabHeaderItemTemplate()
        {
            var selectionBar = new BoxView {
                VerticalOptions = LayoutOptions.End, HeightRequest=5,
                BackgroundColor = (Color)Resources["Primary"]};
            selectionBar.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("IsSelected"));

            var iconLabel = new Label {
                FontFamily = (OnPlatform<string>)Resources["Awesome"],
                FontSize = 30,
                TextColor = (Color)Resources["Primary"],
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center};
            iconLabel.SetBinding(Label.TextProperty, new TemplateBinding("Text"));

            // Both children share one cell, so the 5-unit bar overlays the label's bottom
            // edge.
            var grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Children =
                {
                    selectionBar,
                    iconLabel
                }
            };
            return grid;
        }
    }
}
