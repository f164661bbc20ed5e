/*
 * Main page view model; it adds nothing to the inherited log-out command.
 */
namespace MiteMex.Mobile.ViewModels
{
    public class MainViewModel : LogoutViewModel
    {
    }
}
