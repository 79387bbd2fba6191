/*
 * Builds the MAUI host: it registers the app, a font, the Blazor web view and the data, network,
 * parsing and storage services. It then starts connectivity monitoring and hands the built app to
 * the platform. Singletons keep one shared instance for the whole app, while the REST client, gzip
 * and XML parser services are created new on each resolution. App gets its storage service, loader
 * and ConnectivityService from this container through its constructor.
 */
using Microsoft.Extensions.Logging;
using dormelia.Domain.Interfaces;
using dormelia.Services;

namespace dormelia
{
    public static class MauiProgram
    {
        /// <summary>
        /// Holds only a file name; the storage factory below passes it through
        /// GetLocalAppDataDirectoryFilePath to build the path it uses.
        /// </summary>
        public static string DatabasePath { get; private set; } = "medicinpro.db3";

        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                });

            builder.Services.AddMauiBlazorWebView();

            // A factory is needed because the service takes a path string. ActivatorUtilities
            // fills its other constructor parameters from the container and passes pathFileName to
            // the matching one.
            builder.Services.AddSingleton<IAppLocalDataStorageService>(s =>
            {
                // Build app database path
                var pathFileName = AppLocalFileStorageService.GetLocalAppDataDirectoryFilePath(DatabasePath);
                // Create Data Storage Service instance
                return ActivatorUtilities.CreateInstance<AppLocalDataStorageService>(s, pathFileName);
            });

            builder.Services.AddTransient<IAppRestClientService, AppRestClientService>();
            builder.Services.AddSingleton<IAppAsyncDataLoaderService, AppAsyncDataLoaderService>();
            builder.Services.AddTransient<IAppGzipService, AppGzipService>();
            builder.Services.AddSingleton<IAppXslCompiledDrugService, AppXslCompiledDrugService>();
            builder.Services.AddTransient<IAppAllDrugsXmlParserService, AppAllDrugsXmlParserService>();
            builder.Services.AddSingleton<IAppLocalFileStorageService, AppLocalFileStorageService>();
            builder.Services.AddSingleton<ConnectivityService>();

            // This logger gets its own new LoggerFactory instead of the builder's logging setup.
            builder.Services.AddSingleton<ILogger<Index>>(new Logger<Index>(new LoggerFactory()));

            var app = builder.Build();
            // Start is called once here, after Build and before the app is returned to the
            // platform, so before App's OnStart runs its update check.
            var connectivityService = app.Services.GetRequiredService<ConnectivityService>();
            connectivityService.Start();

            return app;
        }
    }
}
