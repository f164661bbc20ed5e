/*
 * Page code-behind that builds its own view model and passes two event handlers' work to the
 * shared App.NavigationService: a tapped Teacher item opens that teacher's detail, and the other
 * handler returns home.
 */
using MiteMex.Mobile.Models;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiteMex.Mobile.Views
{
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavouriteList : ContentPage
    {
        public FavouriteList()
        {
            InitializeComponent();
            // A new view model per page instance, so state is not shared between instances.
            BindingContext = new ViewModels.FavouriteListViewModel();
        }

        public async void NavigateToDetailAsync(object sender, ItemTapEventArgs args)
        {
            // Taps on items that are not a Teacher do nothing.
            if (args.Item is Teacher teacher)
            {
                await App.NavigationService.PushTeacherDetailAsync(teacher.Id);
            }
        }

        private void GoHome(object sender, System.EventArgs eventArgs)
        {
            App.NavigationService.GoToHome();
        }
    }
}
