/*
 * Shows one teacher's details, with the page title bound to the teacher's name, and lets the user
 * follow or unfollow that teacher and open their events. Followed teachers are kept as a JSON list
 * in Preferences under "FavouriteTeachersV2". GetFavouriteTeachers reads that list, and the follow
 * handler rewrites it whole. The follow button's text colour shows the state: yellow when
 * followed, gray when not. Each toggle also sets or clears an App Center custom property named
 * after the teacher id.
 */
using MiteMex.Mobile.ViewModels;
using Microsoft.AppCenter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using MiteMex.Mobile.Models;

namespace MiteMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeacherDetail : ContentPage
    {
        public TeacherDetail()
        {
            InitializeComponent();

            // The named map control is handed to the view model; this constructor gives it no
            // teacher id.
            BindingContext = new TeacherDetailViewModel(teacherMap);

            SetBinding(Page.TitleProperty, new Binding("TeacherDetail.Name"));

            BtnFollow.Clicked += BtnFollow_Clicked;
            BtnTeacherEvents.Clicked += BtnTeacherEvents_Clicked;
        }

        public TeacherDetail(int teacherId)
        {
            InitializeComponent();

            BindingContext = new TeacherDetailViewModel(teacherId, teacherMap);

            SetBinding(Page.TitleProperty, new Binding("TeacherDetail.Name"));

            BtnFollow.Clicked += BtnFollow_Clicked;
            BtnTeacherEvents.Clicked += BtnTeacherEvents_Clicked;
        }

        protected override void OnAppearing()
        {
            var viewModel = BindingContext as TeacherDetailViewModel;

            var favTeachers = GetFavouriteTeachers();

            // Recomputed on every appearance from the stored list, so the colour reflects
            // favourites changed while this page was hidden.
            BtnFollow.TextColor = favTeachers.Any(f => f.Id == viewModel.CurrentId) ? Color.Yellow : Color.Gray;

            base.OnAppearing();
        }

        void GoHome(object sender, EventArgs eventArgs)
        {
            App.NavigationService.GoToHome();
        }

        private void BtnFollow_Clicked(object arg1, EventArgs arg2)
        {
            var viewModel = BindingContext as TeacherDetailViewModel;

            var customProperties = new CustomProperties();

            var favTeachers = GetFavouriteTeachers();

            // A teacher whose id is already in the list has every matching entry removed;
            // otherwise the whole TeacherDetail object is appended.
            if (favTeachers.Any(f => f.Id == viewModel.TeacherDetail.Id))
            {
                BtnFollow.TextColor = Color.Gray;
                favTeachers.RemoveAll(f => f.Id == viewModel.TeacherDetail.Id);

                customProperties.Clear($"Teacher{viewModel.TeacherDetail.Id}");
            }
            else
            {
                BtnFollow.TextColor = Color.Yellow;
                favTeachers.Add(viewModel.TeacherDetail);

                customProperties.Set($"Teacher{viewModel.TeacherDetail.Id}", true);
            }

            // The full list is reserialized and overwrites the stored value after either branch.
            Preferences.Set("FavouriteTeachersV2", JsonConvert.SerializeObject(favTeachers));

            AppCenter.SetCustomProperties(customProperties);
        }

        private async void BtnTeacherEvents_Clicked(object arg1, EventArgs arg2)
        {
            var viewModel = BindingContext as TeacherDetailViewModel;

            await App.NavigationService.PushEventsAsync(viewModel.TeacherDetail);
        }

        private List<Teacher> GetFavouriteTeachers()
        {
            // Returns an empty list when nothing has been saved yet; the "[]" fallback below is
            // only reached once the key exists.
            if (!Preferences.ContainsKey("FavouriteTeachersV2"))
            {
                return new List<Teacher>();
            }

            var teachersString = Preferences.Get("FavouriteTeachersV2", "[]");

            return JsonConvert.DeserializeObject<List<Teacher>>(teachersString);
        }
    }
}
