/*
 * Android launcher activity for the MAUI app: it starts under the splash theme and lets
 * base.OnCreate build the MAUI content.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using GardaNor.Platforms.Android;

namespace GardaNor
{
    /// <summary>
    /// The listed configuration changes are handled in place, so rotating or changing density does
    /// not recreate the activity.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            await Task.Delay(2000);
        }
    }
}
