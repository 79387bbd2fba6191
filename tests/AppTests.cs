using dormelia.Domain.Interfaces;
using dormelia.Services;
using Host;
using Microsoft.Extensions.DependencyInjection;

namespace dormelia.Tests;

public class AppTests
{
    [Fact]
    public async Task Start_and_resume_store_every_drug_and_search_result_of_the_service()
    {
        await using var service = await TestApp.StartServiceAsync();
        // Port 0 lets the web view take any free port, so no fixed port has to be free.
        var host = await AppHost.StartAsync(Directory.CreateTempSubdirectory().FullName, "http://127.0.0.1:0");
        var storage = host.App.Services.GetRequiredService<IAppLocalDataStorageService>();
        await TestApp.WaitForRefreshAsync(storage);

        var drugs = storage.GetAllDrugs();
        Assert.Equal(["Amoxicillin 500 mg kapsler", "Cetirizin 10 mg tabletter", "Ibuprofen 400 mg tabletter", "Paracetamol 500 mg tabletter"],
            drugs.Select(drug => drug.Name).Order());
        // The sorted LogicalIds of the stored drugs must equal the sorted Identifiers of the
        // stored search results, so both tables hold the same ids. The cast is there because
        // LogicalId is nullable.
        Assert.Equal(drugs.Select(drug => drug.LogicalId).Order(),
            (await storage.GetAllDrugSearchResultsAsync()).Select(result => (int?)result.Identifier).Order());
        foreach (var drug in drugs)
            Assert.Contains($"<Value>{drug.LogicalId}</Value>", await new AppGzipService().FromGzipAsync(drug.ZippedContent));

        // With the update record and the drugs removed, stopping and resuming the window must
        // start a new load that brings back all four drugs and ends at 100 percent.
        await storage.DeleteUpdateInfo();
        await storage.DeleteAllDrugsAsync();
        host.Resume();
        await TestApp.WaitForRefreshAsync(storage);
        Assert.Equal(4, storage.GetAllDrugs().Count);
        Assert.Equal(100, App.LoadingConfiguration.GetPercentage());

        // The caller's await ends with the load.
        await storage.DeleteUpdateInfo();
        // WaitAsync fails the test if the load takes longer than TestApp.Patience.
        await App.AppAsyncDataLoader.StartProcessAsync().WaitAsync(TestApp.Patience);
        Assert.Equal(DateTime.Today, storage.GetUpdateInfo()?.DataValidTo);
    }

    [Fact]
    public async Task Start_serves_the_web_view_to_a_browser()
    {
        await using var service = await TestApp.StartServiceAsync();
        var host = await AppHost.StartAsync(Directory.CreateTempSubdirectory().FullName, "http://127.0.0.1:0");
        var storage = host.App.Services.GetRequiredService<IAppLocalDataStorageService>();
        using var browser = new HttpClient { BaseAddress = host.Address };

        // An app route gets the host page, with the IPC script that blazor.webview.js talks through.
        var page = await browser.GetStringAsync("drug/101");
        Assert.Contains("<div id=\"app\">", page);
        Assert.Contains("window.external = {", page);
        Assert.Contains("Blazor", await browser.GetStringAsync("_framework/blazor.webview.js"));
        await TestApp.WaitForRefreshAsync(storage);
    }

    [Fact]
    public async Task Start_while_offline_loads_nothing()
    {
        await using var service = await TestApp.StartServiceAsync(online: false);
        var host = await AppHost.StartAsync(Directory.CreateTempSubdirectory().FullName, "http://127.0.0.1:0");
        // The fixed pause gives the start-up work time to run before the checks, because there is
        // no load to wait for here.
        await Task.Delay(1000);

        var storage = host.App.Services.GetRequiredService<IAppLocalDataStorageService>();
        Assert.False(host.App.Services.GetRequiredService<ConnectivityService>().IsOnline);
        Assert.Null(storage.GetUpdateInfo());
        Assert.Empty(storage.GetAllDrugs());
    }
}
