/*
 * Tracks whether the device can reach the internet and exposes the answer as the observable
 * IsOnline. The constructor seeds it from the platform's network status alone. Start launches a
 * background loop that checks that status every two seconds and, when it reports internet, probes
 * a URL for an HTTP 204 reply. Stop cancels the loop through the shared token source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Networking;

namespace dormelia.Services
{
    public partial class ConnectivityService : ObservableObject
    {
        /// <summary>
        /// Belongs to the loop that is currently running; Start replaces it, and Stop cancels and
        /// clears it.
        /// </summary>
        private CancellationTokenSource? _cts;
        private readonly TimeSpan _pollingInterval = TimeSpan.FromSeconds(2);

        [ObservableProperty]
        private bool isOnline;

        public ConnectivityService()
        {
            IsOnline = Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
        }

        public void Start()
        {
            // Stopping first cancels any loop already running, so repeated Start calls leave only
            // one loop polling.
            Stop();
            _cts = new CancellationTokenSource();
            // Not awaited; the loop ends only through cancellation, because it catches its own
            // exceptions.
            _ = PollLoopAsync(_cts.Token);
        }

        public void Stop()
        {
            _cts?.Cancel();
            _cts = null;
        }

        private async Task<bool> CheckInternetAccessAsync()
        {
            var networkAccess = Connectivity.Current.NetworkAccess;
            if (networkAccess != NetworkAccess.Internet)
                return false;

            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
                // CONNECTIVITY_PROBE_URL overrides the probe address. Any status other than 204,
                // including 200, counts as offline, and timeouts or network errors return false.
                var response = await client.GetAsync(Environment.GetEnvironmentVariable("CONNECTIVITY_PROBE_URL") ?? "https://www.google.com/generate_204");
                return response.StatusCode == System.Net.HttpStatusCode.NoContent;
            }
            catch
            {
                return false;
            }
        }

        private async Task PollLoopAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        var hasInternet = await CheckInternetAccessAsync();
                        if (hasInternet != IsOnline)
                        {
                            IsOnline = hasInternet;
                        }
                    }
                    catch (Exception)
                    {
                        // Swallow errors to keep polling
                    }

                    // Wait for the polling interval or until cancellation is requested
                    try
                    {
                        // With the two-second probe timeout, one cycle can take about four seconds
                        // when the probe hangs.
                        await Task.Delay(_pollingInterval, token);
                    }
                    catch (TaskCanceledException)
                    {
                        break; // Break when the task is canceled
                    }
                    catch (OperationCanceledException)
                    {
                        break; // Break when the operation is canceled
                    }
                    catch (Exception)
                    {
                        // Add a small delay even in case of unexpected exceptions to prevent rapid looping
                        try { await Task.Delay(100, token); } catch (OperationCanceledException) { break; }
                    }
                }
            }
            catch (Exception)
            {
                // Ignore loop termination exceptions
            }
        }
    }
}
