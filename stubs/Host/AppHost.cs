// Host stand-in: does the Android host's part for the app on this machine, and no more: the device
// services, the app's start and window, and stop and resume.
using dormelia;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;

namespace Host;

public sealed class AppHost
{
    public MauiApp App { get; }

    public IWindow Window { get; }

    private AppHost(MauiApp app, IWindow window)
    {
        App = app;
        Window = window;
    }

    /// <summary>
    /// Puts this machine's device services behind MAUI's static APIs.
    /// </summary>
    public static void UseDevice(string appDataDirectory)
    {
        Directory.CreateDirectory(appDataDirectory);
        DispatcherProvider.SetCurrent(new HostDispatcher());
        var device = MauiApp.CreateBuilder();
        device.Services.AddSingleton<IFileSystem>(new HostFileSystem(appDataDirectory));
        device.Services.AddSingleton<IConnectivity>(new HostConnectivity());
        device.Services.AddSingleton<ILauncher>(new HostLauncher());
        // Building runs MAUI's initializers, which hand registered services to the static APIs.
        device.Build();
    }

    /// <summary>
    /// What Android and MAUI do at launch: the app, its window, and the window's start (App.OnStart).
    /// </summary>
    public static AppHost Start(string appDataDirectory)
    {
        UseDevice(appDataDirectory);
        var app = MauiProgram.CreateMauiApp();
        var window = app.Services.GetRequiredService<IApplication>().CreateWindow(null);
        window.Created();
        return new AppHost(app, window);
    }

    /// <summary>
    /// The app leaves the screen and comes back (App.OnSleep, then App.OnResume).
    /// </summary>
    public void Resume()
    {
        Window.Stopped();
        Window.Resumed();
    }
}
