/*
 * Code-behind for an event list page with a map: each constructor builds the view model around the
 * page's map control, optionally with a teacher's Id, and tapped events open their detail page.
 */
using System;

using Telerik.XamarinForms.DataControls;

using MiteMex.Mobile.ViewModels;
using MiteMex.Mobile.Models;

using Xamarin.Forms;

using Xamarin.Forms.Xaml;

using Xamarin.Forms.GoogleMaps;

using Telerik.XamarinForms.DataControls.ListView;

namespace MiteMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventList : ContentPage
    {
        public EventList()
        {
            InitializeComponent();

            // The map field exists only after InitializeComponent, so this must stay after it.
            this.BindingContext = new EventListViewModel(this.eventMap);
        }

        public EventList(Models.TeacherDetail teacher)
        {
            InitializeComponent();

            // A null teacher throws here.
            this.BindingContext = new EventListViewModel(this.eventMap, teacher.Id);
        }

        public async void NavigateToDetailAsync(object sender, ItemTapEventArgs args)
        {
            // Taps on anything other than an Event are ignored.
            if (args.Item is Event e)
            {
                await App.NavigationService.PushEventDetailAsync(e.Id);
            }
            
        }

        private void GoHome(object sender, System.EventArgs eventArgs)
        {
            App.NavigationService.GoToHome();
        }
    }
}
