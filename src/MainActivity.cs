/*
 * Android entry point: the launcher activity that hosts the MAUI app and starts under the splash
 * theme.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.Maui;
using Microsoft.Maui.Controls.PlatformConfiguration;
using AndroidX.Core.View;

namespace AnesthesiaCrossPlatform
{
    /// <summary>
    /// The listed configuration changes, such as rotation, are delivered to the running activity
    /// instead of destroying and recreating it.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
