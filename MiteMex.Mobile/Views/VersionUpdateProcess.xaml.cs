/*
 * Code-behind for a XAML page compiled ahead of time; the constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiteMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VersionUpdateProcess : ContentPage
    {
        public VersionUpdateProcess()
        {
            InitializeComponent();
        }
    }
}
