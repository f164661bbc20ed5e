// Replacement for Telerik UI for Xamarin's RadButton (outside UI library, not served): a plain
// Xamarin.Forms Button.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadButton : Button
    {
    }
}
