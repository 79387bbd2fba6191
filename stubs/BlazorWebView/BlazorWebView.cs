// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui, which NuGet does not serve here. On a phone
// BlazorWebView renders the components in the device's web view; this one serves them to a browser on
// 127.0.0.1 through BrowserWebViewManager, with the MAUI app's services.
using Microsoft.Extensions.DependencyInjection;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public class BlazorWebView : View
    {
        public string? HostPage { get; set; }

        public IList<RootComponent> RootComponents { get; } = new List<RootComponent>();

        /// <summary>
        /// Serves the host page's folder in the app's output at url (port 0 takes a free one) and
        /// returns the address for the browser.
        /// </summary>
        public async Task<Uri> ServeAsync(IServiceProvider services, string url)
        {
            var hostPage = HostPage ?? throw new InvalidOperationException("HostPage is not set.");
            var contentRoot = Path.Combine(AppContext.BaseDirectory, Path.GetDirectoryName(hostPage) ?? "");
            var manager = await BrowserWebViewManager.StartAsync(services, url, contentRoot, Path.GetFileName(hostPage));
            foreach (var rootComponent in RootComponents)
                await manager.AddRootComponentAsync(rootComponent.ComponentType!, rootComponent.Selector!, ParameterView.Empty);
            return manager.Address;
        }
    }

    public class RootComponent
    {
        public string? Selector { get; set; }

        public Type? ComponentType { get; set; }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => services.AddBlazorWebView();
    }
}
