/*
 * bUnit tests of the search page and the main layout, using the app's services from TestApp. The
 * search page is checked for matching stored results regardless of case, for showing nothing when
 * nothing matches, and for showing the error view once storage is disposed. The layout is checked
 * to show only the progress text while loading, and the page body once loading stops.
 */
using Bunit;
using dormelia.Components.Layout;
using dormelia.Domain.Interfaces;
using Microsoft.AspNetCore.Components;
using Index = dormelia.Components.Pages.Index;

namespace dormelia.Tests;

public class PageTests : IDisposable
{
    private readonly BunitContext _context = new();
    private readonly IAppLocalDataStorageService _storage;

    public PageTests() => _storage = TestApp.UseAppServices(_context);

    public void Dispose() => _context.Dispose();

    [Fact]
    public async Task Search_lists_the_stored_results_that_contain_the_text()
    {
        await _storage.InsertAllDrugSearchResultsAsync([
            new() { Identifier = 101, Description = "Paracetamol 500 mg tabletter" },
            new() { Identifier = 102, Description = "Ibuprofen 400 mg tabletter" }
        ]);
        App.LastMedicinesSearchLoad = null;
        var page = _context.Render<Index>();

        page.Find("input").Input("IBU");
        // Typing IBU must leave exactly one link, to drug/102, so matching ignores case.
        page.WaitForAssertion(() => Assert.Equal("drug/102", Assert.Single(page.FindAll("li a")).GetAttribute("href")), TestApp.Patience);

        page.Find("input").Input("xyz");
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("li")), TestApp.Patience);
    }

    [Fact]
    public void Search_shows_an_error_when_the_results_cannot_be_read()
    {
        // Disposing the storage first makes reading the search list fail, and the page must then
        // show the error view.
        _storage.Dispose();
        App.LastMedicinesSearchLoad = null;

        var page = _context.Render<ErrorComponent>(parameters => parameters.AddChildContent<Index>());

        page.WaitForAssertion(() => Assert.Equal("Søgelisten kunne ikke læses", page.Find(".error h2").TextContent), TestApp.Patience);
    }

    [Fact]
    public void Layout_shows_the_progress_while_loading_then_the_page()
    {
        var loading = App.LoadingConfiguration;
        loading.Title = "Henter præparat data...";
        loading.TotalSteps = 6;
        loading.CurrentStep = 2;
        loading.IsLoading = true;
        var layout = _context.Render<MainLayout>(parameters => parameters
            .Add(layout => layout.Body, (RenderFragment)(builder => builder.AddMarkupContent(0, "<h1>Side</h1>"))));

        // Progress is shown as a whole percentage: step 2 of 6 is 33.3 percent, shown as 33 %.
        Assert.Equal("Henter præparat data... 33 %", layout.Find(".loading").TextContent);
        Assert.Empty(layout.FindAll("h1"));

        loading.IsLoading = false;
        // Clearing IsLoading must make the layout render its body without the test rendering it
        // again.
        layout.WaitForAssertion(() => Assert.Single(layout.FindAll("h1")), TestApp.Patience);
    }
}
