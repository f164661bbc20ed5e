/*
 * Base for view models that offer a log-out command. Both constructors create the command, which
 * signs out and then navigates to the first-run screen.
 */
using MiteMex.Mobile.Utils;
using System.Windows.Input;
using Xamarin.Forms;

namespace MiteMex.Mobile.ViewModels
{
    public abstract class LogoutViewModel : BusyBase
    {

        public ICommand LogOutCommand { get; private set; }
        public LogoutViewModel()
        {
            Initialize();
        }
        public LogoutViewModel(bool startAsBusy) : base(startAsBusy)
        {
            Initialize();
        }
        private void Initialize()
        {
            LogOutCommand = new Command(async () =>
             {
                 // Navigation waits until logout has finished.
                 await AuthenticationHelper.LogoutAsync();
                 App.NavigationService.GoToFirstRun();
             });

        }
    }
}
