/*
 * Defines the application object, which holds static shared state and refreshes local data in the
 * background when the app starts or resumes. The constructor copies the injected storage and
 * loader services into static properties so that the static CheckForUpdatesAsync can reach them.
 * That check reads the stored UpdateInfo and starts the loader only when the data is missing or
 * expired and the device is online.
 */
using dormelia.Domain.Interfaces;
using dormelia.Domain.Models;
using dormelia.Services;

namespace dormelia
{
    public partial class App : Application
    {
        /// <summary>
        /// CheckForUpdatesAsync does nothing while this is true, so a start or resume during a load
        /// does not begin another.
        /// </summary>
        public static bool DataLoadInProgress { get; set; }  = false;

        public ConnectivityService ConnectivityService { get; private set; }

        public static LoadingConfiguration LoadingConfiguration { get; private set; } = new LoadingConfiguration();

        public static DateTime? LastMedicinesSearchLoad { get; set; }

        public static IAppLocalDataStorageService AppLocalDataStorageService { get; private set; }
        public static IAppAsyncDataLoaderService AppAsyncDataLoader { get; private set; }

        public App(IAppLocalDataStorageService appLocalDataStorageService, IAppAsyncDataLoaderService appAsyncDataLoader, ConnectivityService connectivityService)
        {
            InitializeComponent();

            AppLocalDataStorageService = appLocalDataStorageService;
            AppAsyncDataLoader = appAsyncDataLoader;
            ConnectivityService = connectivityService;
        }

        protected override async void OnStart()
        {
            // A fresh LoadingConfiguration replaces the old one on every start, before the update
            // check is awaited.
            LoadingConfiguration = new LoadingConfiguration();
            await CheckForUpdatesAsync(ConnectivityService);
            base.OnStart();
        }

        protected override async void OnResume()
        {
            await CheckForUpdatesAsync(ConnectivityService);
            base.OnResume();
        }

        protected override Window CreateWindow(IActivationState? activationState) => new Window(new MainPage()) { Title = "Pro Medicin.dk" };

        private static async Task CheckForUpdatesAsync(ConnectivityService connectivityService)
        {
            if (!DataLoadInProgress)
            {
                UpdateInfo? updateInfo = AppLocalDataStorageService?.GetUpdateInfo();
                if (AppAsyncDataLoader != null)
                {
                    // Example: a DataValidTo of yesterday is earlier than today's local midnight,
                    // so loading starts; a DataValidTo of today or later skips it. A null storage
                    // service also yields null here, which counts as no data.
                    if (updateInfo == null || updateInfo.DataValidTo < DateTime.Now.Date.ToLocalTime())
                    {
                        if (connectivityService.IsOnline)
                            await AppAsyncDataLoader.StartProcessAsync();
                    }
                }
            }

        }
    }
}
