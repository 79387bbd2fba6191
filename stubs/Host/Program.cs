// Starts the host stand-in; DORMELIA_APP_DATA names the app data folder, DORMELIA_WEBVIEW_URL where the
// web view is served.
using Host;

var appData = Environment.GetEnvironmentVariable("DORMELIA_APP_DATA")
              ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dormelia");
var host = await AppHost.StartAsync(appData, Environment.GetEnvironmentVariable("DORMELIA_WEBVIEW_URL") ?? "http://127.0.0.1:5000");
Console.WriteLine($"App data in {appData}. Open {host.Address} in a browser. Type a line to stop and resume the app.");
while (Console.ReadLine() != null)
    host.Resume();
await Task.Delay(Timeout.Infinite);
