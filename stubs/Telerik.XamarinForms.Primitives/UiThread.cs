// Replacement for Telerik UI for Xamarin (outside UI library, not served): runs a change of the
// visual tree on the main thread, as the library's native controls do.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    internal static class UiThread
    {
        public static void Run(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(action);
            }
            else
            {
                action();
            }
        }
    }
}
