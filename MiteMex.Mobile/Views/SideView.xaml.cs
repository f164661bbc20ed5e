/*
 * A side menu routes taps to app pages through the shared App.NavigationService. A tapped list
 * item is matched by its text against the localized names for Teachers, Events and Favourites, and
 * each match pushes its own page. Any other string item returns home. The two button handlers go
 * home or to the policy page.
 */
using System;
using System.Threading.Tasks;

using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;

using MiteMex.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiteMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideView : ContentView
    {
        private readonly string comparePage = AppResources.Teachers.ToLower();
        public SideView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Declared async void so it can serve as the list's tap handler; items that are not
        /// strings match no case and cause no navigation.
        /// </summary>
        public async void NavigateTo(object sender, ItemTapEventArgs args)
        {
            switch (args.Item)
            {

                // The comparison ignores case under the invariant culture, so an item reading
                // "TEACHERS" still matches the resource text "Teachers".
                case string a when a.Equals(AppResources.Teachers, StringComparison.InvariantCultureIgnoreCase):
                    {
                        await App.NavigationService.PushTeachersAsync();
                        break;
                    }

                case string a when a.Equals(AppResources.Events, StringComparison.InvariantCultureIgnoreCase):
                    {
                        await App.NavigationService.PushEventsAsync();
                        break;
                    }

                case string a when a.Equals(AppResources.Favourites, StringComparison.InvariantCultureIgnoreCase):
                    {
                        await App.NavigationService.PushFavouriteAsync();
                        break;
                    }

                // A string that matches none of the three names above lands here and goes to the
                // home page.
                case string _:
                    {
                        
                        App.NavigationService.GoToHome();
                        break;
                    }
            }

            await Task.FromResult(0);
        }

        public void GoToHome(object sender, EventArgs e)
        {
            App.NavigationService.GoToHome();
        }

        public void GoToPolicy(object sender, EventArgs e)
        {
            App.NavigationService.GoToPolicy();
        }
    }
}
