// Host stand-in: does the Android host's part for the app on this machine, and no more: the device
// services, the app's start and window, its BlazorWebView served to a browser, and stop and resume.
using dormelia;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;

namespace Host;

public sealed class AppHost
{
    public MauiApp App { get; }

    public IWindow Window { get; }

    /// <summary>
    /// Where the browser opens MainPage's BlazorWebView.
    /// </summary>
    public Uri Address { get; }

    private AppHost(MauiApp app, IWindow window, Uri address)
    {
        App = app;
        Window = window;
        Address = address;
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
    /// What Android and MAUI do at launch: the app, its window, the window's start (App.OnStart), and
    /// the page's BlazorWebView, here served at webViewUrl.
    /// </summary>
    public static async Task<AppHost> StartAsync(string appDataDirectory, string webViewUrl)
    {
        UseDevice(appDataDirectory);
        var app = MauiProgram.CreateMauiApp();
        var window = app.Services.GetRequiredService<IApplication>().CreateWindow(null);
        window.Created();
        var webView = (BlazorWebView)((ContentPage)((Window)window).Page!).Content;
        return new AppHost(app, window, await webView.ServeAsync(app.Services, webViewUrl));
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
