/*
 * Shows one event's details through an EventDetailViewModel built from the event id, and binds the
 * page title to the event's name. Tapping a teacher in the list opens that teacher's detail page,
 * and the home action returns to the start page. The add-to-calendar button first checks calendar
 * permission, then picks an editable device calendar, asking the user only when two or more exist.
 * It then writes an all-day event with a reminder one day before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiteMex.Mobile.Utils;
using MiteMex.Mobile.ViewModels;
using Microsoft.AppCenter.Crashes;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Toast;
using Telerik.XamarinForms.DataControls.ListView;
using MiteMex.Mobile.Models;
using MiteMex.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiteMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetail : ContentPage
    {
        public EventDetail(int eventId)
        {
            InitializeComponent();

            BindingContext = new EventDetailViewModel(eventId, eventMap);
            // The binding path resolves to "EventDetail.Name", so the title comes from the view
            // model's event name rather than being set once here.
            this.SetBinding(TitleProperty, $"{nameof(EventDetailViewModel.EventDetail)}.{nameof(EventDetailViewModel.EventDetail.Name)}");
            BtnAddToCalendar.Clicked += BtnAddToCalendar_Clicked;
        }

        public async void NavigateToTeacher(object sender, ItemTapEventArgs args)
        {
            if (args.Item is Teacher teacher)
			{
				await App.NavigationService.PushTeacherDetailAsync(teacher.Id);
			}

			await Task.FromResult(0);
			return;
        }

		private async void BtnAddToCalendar_Clicked(object sender, EventArgs e)
		{
			// The lambda passed to the permission check shows an explanatory alert. The body below
			// runs only when the returned status is Granted.
			if (await PermissionManager.CheckPermission(async () =>
		   {
			   await Application.Current.MainPage.DisplayAlert(AppResources.NeedCalendarTitle, AppResources.NeedCalendarMessage, "OK");
		   }, Permission.Calendar) == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
			{

				var model = BindingContext as EventDetailViewModel;
				var calendars = await CrossCalendars.Current.GetCalendarsAsync();
				var cals = from c in calendars
						   where c.CanEditEvents
						   select c;

				Calendar selectedCalendar;
				// With exactly one editable calendar it is used directly. With none,
				// selectedCalendar stays null and nothing is added.
				if (cals.Count() >= 2)
				{
					var action = await DisplayActionSheet(AppResources.ChooseCalendar, AppResources.Exit, null, cals.Select(c => c.Name).ToArray());
					// Cancelling returns the Exit label or null, which normally matches no
					// calendar name, so selectedCalendar is null and nothing is added.
					selectedCalendar = cals.FirstOrDefault(c => c.Name == action);
				}
				else
				{
					selectedCalendar = cals.FirstOrDefault();
				}

                if (selectedCalendar != null)
				{
					// The event is all-day from the event date to the next day. For example, a
					// date of the 10th gives Start on the 10th and End on the 11th.
					var newItem = new CalendarEvent
					{
						Name = model.EventDetail.Name,
						AllDay = true,
						Start = model.EventDetail.Date,
						End = model.EventDetail.Date.AddDays(1),
						Location = model.EventDetail.Location,
						Reminders = new List<CalendarEventReminder> {
						new CalendarEventReminder {
							Method = CalendarReminderMethod.Default,
							TimeBefore = TimeSpan.FromDays (1)
						}
					}
					};

					//add event to calendar
					try
					{
						await CrossCalendars.Current.AddOrUpdateEventAsync(selectedCalendar, newItem);
						CrossToastPopUp.Current.ShowToastMessage(string.Format(AppResources.AddReminderSuccess, model.EventDetail.Name, selectedCalendar.Name));
					}
					catch (Exception ex)
					{
						// Failures are only reported to App Center, so the user sees no message.
						Crashes.TrackError(ex);
					}
				} 
			}
        }

        private void GoHome(object sender, EventArgs eventArgs)
        {
            App.NavigationService.GoToHome();
        }
    }
}
