// Part of the BlazorWebView stand-in: WebViewManager does the Blazor work; this serves its content over
// HTTP and carries its IPC messages over a WebSocket, in place of a device's web view.
using System.Net.WebSockets;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

internal sealed class BrowserWebViewManager : WebViewManager
{
    /// <summary>
    /// blazor.webview.js talks through window.external, which a device's web view provides; here it
    /// is a WebSocket back to this server.
    /// </summary>
    private const string IpcScript = """
        <script>
            (() => {
                const socket = new WebSocket(`ws://${location.host}/_ipc`);
                const waiting = [];
                let receive = () => {};
                socket.onopen = () => waiting.splice(0).forEach(message => socket.send(message));
                socket.onmessage = event => receive(event.data);
                window.external = {
                    sendMessage: message => socket.readyState === WebSocket.OPEN ? socket.send(message) : waiting.push(message),
                    receiveMessage: callback => receive = callback
                };
            })();
        </script>
        """;

    private WebSocket? _socket;
    private Task _sending = Task.CompletedTask;

    public Uri Address { get; }

    private BrowserWebViewManager(IServiceProvider services, Uri address, string contentRoot, string hostPage)
        : base(services, Dispatcher.CreateDefault(), address, new PhysicalFileProvider(contentRoot), new JSComponentConfigurationStore(), hostPage)
    {
        Address = address;
    }

    public static async Task<BrowserWebViewManager> StartAsync(IServiceProvider services, string url, string contentRoot, string hostPage)
    {
        BrowserWebViewManager? manager = null;
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.Services.AddSingleton<IHostLifetime, AppLifetime>();
        builder.WebHost.UseUrls(url);
        var server = builder.Build();
        server.UseWebSockets();
        server.Run(context => context.WebSockets.IsWebSocketRequest ? manager!.ReceiveAsync(context) : manager!.RespondAsync(context));
        await server.StartAsync();
        manager = new BrowserWebViewManager(services, new Uri(server.Urls.First()), contentRoot, hostPage);
        return manager;
    }

    private async Task RespondAsync(HttpContext context)
    {
        var path = context.Request.Path.Value ?? "/";
        // Paths without an extension are the app's routes, which get the host page.
        TryGetResponseContent(new Uri(Address, path).ToString(), !Path.HasExtension(path),
            out var statusCode, out _, out var content, out var headers);
        context.Response.StatusCode = statusCode;
        foreach (var header in headers)
            context.Response.Headers[header.Key] = header.Value;
        await using (content)
        {
            if (headers["Content-Type"].StartsWith("text/html"))
            {
                var page = await new StreamReader(content).ReadToEndAsync();
                await context.Response.WriteAsync(page.Replace("</head>", IpcScript + "</head>"));
            }
            else
            {
                await content.CopyToAsync(context.Response.Body);
            }
        }
    }

    private async Task ReceiveAsync(HttpContext context)
    {
        var socket = _socket = await context.WebSockets.AcceptWebSocketAsync();
        var buffer = new byte[64 * 1024];
        using var message = new MemoryStream();
        while (socket.State == WebSocketState.Open)
        {
            var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close)
                break;
            message.Write(buffer, 0, result.Count);
            if (!result.EndOfMessage)
                continue;
            MessageReceived(Address, Encoding.UTF8.GetString(message.ToArray()));
            message.SetLength(0);
        }
    }

    /// <summary>
    /// A device's BlazorWebView loads the address into its web view, but this one only prints it,
    /// so a browser has to open Address itself.
    /// </summary>
    protected override void NavigateCore(Uri absoluteUri) => Console.WriteLine($"Open {absoluteUri} in a browser.");

    protected override void SendMessage(string message)
    {
        var socket = _socket;
        // Messages sent before a browser has connected the socket are dropped here, whereas on a
        // device they go straight to the web view.
        if (socket == null)
            return;
        // One send at a time, in order.
        _sending = _sending.ContinueWith(_ => socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap();
    }

    /// <summary>
    /// The server lives as long as the app; Ctrl+C and SIGTERM end the app, as on a device.
    /// </summary>
    private sealed class AppLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
