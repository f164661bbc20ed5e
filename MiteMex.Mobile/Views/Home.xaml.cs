/*
 * Code-behind for a home view whose three handlers push the events, teachers and favourites pages
 * through the shared App.NavigationService.
 */
using MiteMex.Mobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MiteMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : ContentView
    {
        public Home()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes null as the one argument PushEventsAsync takes.
        /// </summary>
        public async void GoToEvents(object sender, EventArgs e) => await App.NavigationService.PushEventsAsync(null);

        public async void GoToTeachers(object sender, EventArgs e) => await App.NavigationService.PushTeachersAsync();

        public async void GoToFavourites(object sender, EventArgs e) => await App.NavigationService.PushFavouriteAsync();
    }
}
