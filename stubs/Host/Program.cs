// Starts the host stand-in; DORMELIA_APP_DATA names the app data folder.
using Host;

var appData = Environment.GetEnvironmentVariable("DORMELIA_APP_DATA")
              ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dormelia");
var host = AppHost.Start(appData);
Console.WriteLine($"App data in {appData}. Type a line to stop and resume the app.");
while (Console.ReadLine() != null)
    host.Resume();
await Task.Delay(Timeout.Infinite);
