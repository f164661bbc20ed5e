// Stand-in for Plugin.Toast (the device, not served): a toast is handed to the device through the
// CrossToastPopUp.Shown event.
using System;

namespace Plugin.Toast
{
    public static class CrossToastPopUp
    {
        public static ToastPopUp Current { get; } = new ToastPopUp();

        /// <summary>Device hook: raised with each toast's message.</summary>
        public static event Action<string> Shown;

        internal static void Show(string message) => Shown?.Invoke(message);
    }

    public class ToastPopUp
    {
        public void ShowToastMessage(string message) => CrossToastPopUp.Show(message);
    }
}
