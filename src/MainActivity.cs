/*
 * Declares the Android launcher activity that hosts the MAUI app and shows the splash theme first.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace dormelia
{
    /// <summary>
    /// For the listed configuration changes, such as rotation or switching dark mode, the activity
    /// is kept and not recreated.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
