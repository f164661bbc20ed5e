/*
 * Code-behind for a StackLayout whose content is declared in compiled XAML.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiteMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventItemIconView : StackLayout
    {
        public EventItemIconView()
        {
            // Builds the XAML-declared children, so any constructor code using them must come
            // after this call.
            InitializeComponent();
        }
    }
}
