/*
 * Main page holding a side drawer. On construction it registers itself as the app-wide navigation
 * host, then sends a first launch to first-run setup or shows a version-update modal. Two event
 * handlers close or toggle the drawer.
 */
using MiteMex.Mobile.Utils;
using MiteMex.Mobile.Resx;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace MiteMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Main
    {
        public Main()
        {
            InitializeComponent();
            // Must come before the launch checks, which call through App.NavigationService.
            App.NavigationService = new NavigationService(this);

            // First-run takes precedence, so a fresh install skips the update modal.
            if (VersionTracking.IsFirstLaunchEver)
            {
                App.NavigationService.GoToFirstRun();
            }
            else if (VersionTracking.IsFirstLaunchForVersion("1.2.0"))
            {
                App.NavigationService.PushModalVersionUpdateProcessAsync(AppResources.VersionUpdateContent);
            }
        }

        public RadSideDrawer Drawer => drawer;

        public void CloseMenuIfOpen(object sender, System.EventArgs eventArgs)
        {
            // Does nothing when the drawer is already closed.
            if (drawer.IsOpen)
            {
                drawer.IsOpen = false;
            }
        }

        public void SwitchMenuVisibility(object sender, System.EventArgs eventArgs)
        {
            drawer.IsOpen = !drawer.IsOpen;
        }
    }
}
