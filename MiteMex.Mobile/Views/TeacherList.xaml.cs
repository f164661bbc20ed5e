/*
 * Code-behind for a teacher list page: it binds a view model built from teacherMap, opens a
 * teacher's detail page when a list item is tapped, and returns home on request.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiteMex.Mobile.Models;
using MiteMex.Mobile.ViewModels;
using Telerik.XamarinForms.DataControls.ListView;

namespace MiteMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeacherList : ContentPage
    {

        public TeacherList() {
            InitializeComponent();
            // Must run after InitializeComponent so that teacherMap is set before the view model
            // receives it.
            BindingContext = new TeacherListViewModel(teacherMap);
        }

        public async void NavigateToDetailAsync(object sender, ItemTapEventArgs args) {
            // Tapped items that are not a Teacher are ignored.
            if (args.Item is Teacher teacher) {
                await App.NavigationService.PushTeacherDetailAsync(teacher.Id);
            }
        }

        private void GoHome(object sender, EventArgs eventArgs) {
            App.NavigationService.GoToHome();
        }

    }
}
