using System.Net;
using System.Net.Sockets;
using Bunit;
using dormelia.Domain.Interfaces;
using DrugData;
using Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

// The app keeps its state in statics and reads its settings from the environment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dormelia.Tests;

internal static class TestApp
{
    /// <summary>
    /// How long a page may take to render what it fetched.
    /// </summary>
    public static readonly TimeSpan Patience = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Starts the drug-data service replacement and points the app at it; offline, the
    /// connectivity probe goes to a port where nothing answers.
    /// </summary>
    public static async Task<WebApplication> StartServiceAsync(bool online = true)
    {
        var service = await DrugDataServer.StartAsync("http://127.0.0.1:0");
        var url = service.Urls.First();
        Environment.SetEnvironmentVariable("DRUGDATA_SERVICE_URL", url);
        Environment.SetEnvironmentVariable("CONNECTIVITY_PROBE_URL", (online ? url : $"http://127.0.0.1:{ClosedPort()}") + "/generate_204");
        return service;
    }

    private static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Waits until a refresh has finished and stored today's UpdateInfo.
    /// </summary>
    public static async Task WaitForRefreshAsync(IAppLocalDataStorageService storage)
    {
        var refreshed = () => storage.GetUpdateInfo()?.DataValidTo == DateTime.Today && !App.DataLoadInProgress;
        for (var i = 0; i < 200 && !refreshed(); i++)
            await Task.Delay(50);
        Assert.True(refreshed());
    }

    /// <summary>
    /// A new app, on device services with a new app data folder, whose services the rendered pages get.
    /// </summary>
    public static IAppLocalDataStorageService UseAppServices(BunitContext context)
    {
        AppHost.UseDevice(Directory.CreateTempSubdirectory().FullName);
        var app = MauiProgram.CreateMauiApp();
        context.Services.AddFallbackServiceProvider(app.Services);
        return app.Services.GetRequiredService<IAppLocalDataStorageService>();
    }
}
