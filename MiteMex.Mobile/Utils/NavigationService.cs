/*
 * Each public method hands its page change to RunAsync, which queues it on the main thread with
 * Device.InvokeOnMainThreadAsync, closes Main's menu, then starts the push or pop. The task
 * returned ends when that navigation ends. GoToFirstRun, GoToHome and GoToPolicy drop the task, so
 * their callers carry on before the page changes. Modal pages such as first run and version update
 * go on the modal stack, and PopModalAsync removes the top one.
 */
using System;
using System.Threading.Tasks;
using MiteMex.Mobile.ViewModels;
using MiteMex.Mobile.Views;
using Xamarin.Forms;

namespace MiteMex.Mobile.Utils
{
    /// <summary>
    /// Navigates through the Main page's navigation, on the main thread; every navigation closes
    /// the side menu first.
    /// </summary>
    public class NavigationService
    {
        /// <summary>
        /// The page whose Navigation every call uses and whose menu RunAsync closes; set once in
        /// the constructor.
        /// </summary>
        private readonly Main main;

        public NavigationService(Main main)
        {
            this.main = main;
        }

        /// <summary>
        /// Read again on each call rather than stored.
        /// </summary>
        private INavigation Navigation => this.main.Navigation;

        public void GoToFirstRun()
        {
            this.RunAsync(() => this.Navigation.PushModalAsync(new FirstRun()));
        }

        public Task PushModalVersionUpdateProcessAsync(string content)
        {
            return this.RunAsync(() =>
            {
                var page = new VersionUpdateProcess();
                var task = this.Navigation.PushModalAsync(page);
                // The view model pops the modal when it is done, so it is made once the modal is
                // pushed.
                page.BindingContext = new VersionUpdateProcessViewModel { BusyContent = content };
                return task;
            });
        }

        public Task PopModalAsync()
        {
            return this.RunAsync(() => this.Navigation.PopModalAsync());
        }

        public void GoToHome()
        {
            // Returns the navigation stack to its first page; pages on the modal stack stay.
            this.RunAsync(() => this.Navigation.PopToRootAsync());
        }

        public Task PushTeachersAsync()
        {
            return this.RunAsync(() => this.Navigation.PushAsync(new TeacherList()));
        }

        public Task PushEventsAsync(Models.TeacherDetail teacher = null)
        {
            // A null teacher gets the parameterless EventList; otherwise the teacher is passed to
            // its constructor.
            return this.RunAsync(() => this.Navigation.PushAsync(teacher == null ? new EventList() : new EventList(teacher)));
        }

        public Task PushFavouriteAsync()
        {
            return this.RunAsync(() => this.Navigation.PushAsync(new FavouriteList()));
        }

        public Task PushTeacherDetailAsync(int id)
        {
            return this.RunAsync(() => this.Navigation.PushAsync(new TeacherDetail(id)));
        }

        public Task PushEventDetailAsync(int id)
        {
            return this.RunAsync(() => this.Navigation.PushAsync(new EventDetail(id)));
        }

        /// <summary>
        /// A notified event opens the same way as a tapped one: its detail page is pushed on the
        /// current stack.
        /// </summary>
        public Task HandleEventNotificationAsync(int eventId)
        {
            return this.PushEventDetailAsync(eventId);
        }

        public void GoToPolicy()
        {
            this.RunAsync(() =>
            {
                // Hands the policy address to the system, and nothing is pushed, so a completed
                // task is given back to RunAsync.
                Device.OpenUri(new Uri(Constants.PRIVACY_POLICY_URL));
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// The menu is closed first, on the main thread, so every push or pop starts with it shut;
        /// the task that comes back completes when navigate's task does.
        /// </summary>
        private Task RunAsync(Func<Task> navigate)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                this.main.CloseMenuIfOpen(this, EventArgs.Empty);
                return navigate();
            });
        }
    }
}
