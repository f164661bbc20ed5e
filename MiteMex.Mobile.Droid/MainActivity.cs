/*
 * Launch activity: it initialises Forms with this activity and gives MSAL a UIParent built on it,
 * so sign-in can show over the activity, before App is created and loaded.
 */
using Android.App;
using Android.OS;
using Microsoft.Identity.Client;
using MiteMex.Mobile.Utils;
using Xamarin.Forms.Platform.Android;

namespace MiteMex.Mobile.Droid
{
    [Activity(Label = "MiteMex", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            AuthenticationHelper.UIParent = new UIParent(this);
            LoadApplication(new App());
        }
    }
}
