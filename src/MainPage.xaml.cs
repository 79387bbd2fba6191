/*
 * Hosts the Blazor UI in a web view that loads wwwroot/index.html and gives script a static method
 * that opens absolute URLs with the system launcher.
 */
using Microsoft.JSInterop;

namespace dormelia
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            blazorWebView.HostPage = "wwwroot/index.html";
        }

        /// <summary>
        /// Script calls this by its assembly and method name. A relative href such as "/page"
        /// throws, and the catch rewraps it, for example as "Error opening URL: Invalid URL format:
        /// /page".
        /// </summary>
        [JSInvokable]
        public static async Task HandleHrefClicked(string href)
        {
            try
            {
                if (Uri.IsWellFormedUriString(href, UriKind.Absolute))
                {
                    Uri uri = new Uri(href);
                    
                    // Await the asynchronous open operation
                    await Launcher.Default.OpenAsync(uri);
                }
                else
                {
                    throw new UriFormatException("Invalid URL format: " + href);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error opening URL: " + ex.Message);
            }
        }
    }
}
