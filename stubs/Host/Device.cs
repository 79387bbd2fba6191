// Part of the host stand-in: this machine's implementations of the device services that the app reaches
// through MAUI's static APIs (FileSystem, Connectivity, Launcher, MainThread).
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;

namespace Host;

/// <summary>
/// App data in a folder of this machine; the package assets are the files in the app's output.
/// </summary>
internal sealed class HostFileSystem(string appDataDirectory) : IFileSystem
{
    public string CacheDirectory => Path.Combine(appDataDirectory, "cache");

    public string AppDataDirectory => appDataDirectory;

    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>
/// The platform reports Internet; whether the service answers is for the app's own probe to find.
/// </summary>
internal sealed class HostConnectivity : IConnectivity
{
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];

    public NetworkAccess NetworkAccess => NetworkAccess.Internet;

    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
}

/// <summary>
/// Prints the address it is asked to open.
/// </summary>
internal sealed class HostLauncher : ILauncher
{
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri)
    {
        Console.WriteLine($"Launcher: {uri}");
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request) => OpenAsync(new Uri(request.File!.FullPath));

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

/// <summary>
/// The main thread: actions run one at a time, on the thread that dispatches them.
/// </summary>
internal sealed class HostDispatcher : IDispatcher, IDispatcherProvider
{
    public bool IsDispatchRequired => false;

    public bool Dispatch(Action action)
    {
        lock (this)
        {
            action();
        }
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("The host stand-in has no timers.");

    public IDispatcher GetForCurrentThread() => this;
}
