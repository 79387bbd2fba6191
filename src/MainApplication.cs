/*
 * Android application class; when Android creates it, CreateMauiApp builds the app through
 * MauiProgram.
 */
using Android.App;
using Android.Runtime;

namespace dormelia
{
    [Application]
    public class MainApplication : MauiApplication
    {
        /// <summary>
        /// Android calls this constructor with the native object handle.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
