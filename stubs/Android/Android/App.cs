// Stands in for Android.App (Mono.Android): Activity, ActivityAttribute and Instrumentation, the
// part of the system that creates an activity and calls its OnCreate.
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        public Activity()
        {
            // The package's version name; the device's Xamarin.Essentials reads it as the app's
            // version. The stand-in takes it from the activity's assembly, e.g. "1.2.0".
            var version = GetType().Assembly.GetName().Version;
            AppDomain.CurrentDomain.SetData("PackageVersionName", $"{version.Major}.{version.Minor}.{Math.Max(version.Build, 0)}");
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void PerformCreate(Bundle bundle)
        {
            OnCreate(bundle);
        }
    }

    public class Instrumentation
    {
        /// <summary>Calls the activity's OnCreate; the system does it on the main thread.</summary>
        public virtual void CallActivityOnCreate(Activity activity, Bundle icicle)
        {
            activity.PerformCreate(icicle);
        }
    }
}
