/*
 * Renders DrugPage inside ErrorComponent with bUnit, using the app's services as TestApp sets them
 * up, and checks what the page shows for one drug. A stored drug is shown from its zipped XML as
 * HTML, with or without an XML declaration or namespaces. A missing or outdated drug is fetched
 * from the service replacement and stored. A drug the service lacks gives the error view and
 * stores nothing. A last test checks that MainPage hands absolute links to the launcher.
 */
using Bunit;
using dormelia.Components.Layout;
using dormelia.Components.Pages;
using dormelia.Domain.Interfaces;
using dormelia.Domain.Models;
using dormelia.Services;

namespace dormelia.Tests;

public class DrugPageTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a fresh bUnit context, and
    /// Dispose frees it.
    /// </summary>
    private readonly BunitContext _context = new();
    private readonly IAppLocalDataStorageService _storage;

    public DrugPageTests() => _storage = TestApp.UseAppServices(_context);

    public void Dispose() => _context.Dispose();

    /// <summary>
    /// Wrapping the page in ErrorComponent lets the tests look for the .error markup that the
    /// page's failures show.
    /// </summary>
    private IRenderedComponent<ErrorComponent> RenderDrugPage(int identifier) =>
        _context.Render<ErrorComponent>(parameters => parameters
            .AddChildContent<DrugPage>(page => page.Add(drugPage => drugPage.Identifier, identifier)));

    /// <summary>
    /// The three cases feed the same drug XML with no declaration, with an XML declaration, and
    /// with an XHTML default namespace plus a reset namespace and an unused prefix on the
    /// paragraph. The page must render all three the same way.
    /// </summary>
    [Theory]
    [InlineData("", "<p>", "</p>")]
    [InlineData("<?xml version=\"1.0\"?>", "<p>", "</p>")]
    [InlineData("", "<div xmlns=\"http://www.w3.org/1999/xhtml\"><p xmlns=\"\" xmlns:o=\"urn:o\">", "</p></div>")]
    public async Task Drug_page_shows_the_stored_drug_as_html(string declaration, string paragraphStart, string paragraphEnd)
    {
        // The service is not asked: its address answers nothing.
        Environment.SetEnvironmentVariable("DRUGDATA_SERVICE_URL", "http://127.0.0.1:1");
        // The first field carries EntityId 7 and the drug heading. The later check requires that
        // the EntityId field name never reaches the rendered markup.
        var xml = declaration + "<DrugDescriptionStructure><FormattedTextFieldStructures><ArrayOfFormattedTextFieldStructure>"
                  + "<FormattedTextFieldStructure><Name>EntityId</Name><Value>7</Value><Text><h1 id=\"praeparatnavn\">Testin 5 mg</h1></Text></FormattedTextFieldStructure>"
                  + "<FormattedTextFieldStructure><Text>" + paragraphStart + "Se <a href=\"https://www.example.org/testin\">indlægssedlen</a>." + paragraphEnd + "</Text></FormattedTextFieldStructure>"
                  + "</ArrayOfFormattedTextFieldStructure></FormattedTextFieldStructures></DrugDescriptionStructure>";
        // The real gzip service compresses the content, so the page unzips exactly the kind of
        // bytes the app stores.
        await _storage.InsertDrugAsync(new Drug
        {
            LogicalId = 7, Name = "Testin 5 mg", EntityGeneratedDate = DateTime.Now, EntityModifiedDate = DateTime.Now,
            ZippedContent = (await new AppGzipService().ToGzipAsync(xml)).Result!.Value!
        });

        var page = RenderDrugPage(7);

        // The page loads the drug asynchronously, so the assertion is retried until it passes or
        // TestApp.Patience runs out.
        page.WaitForAssertion(() => Assert.Equal("Testin 5 mg", page.Find("h1#praeparatnavn").TextContent), TestApp.Patience);
        Assert.Equal("https://www.example.org/testin", page.Find("p a").GetAttribute("href"));
        Assert.DoesNotContain("EntityId", page.Markup);
        Assert.Empty(page.FindAll(".error"));
    }

    [Fact]
    public async Task Drug_page_fetches_and_stores_a_drug_that_is_missing_or_older_than_the_refresh()
    {
        await using var service = await TestApp.StartServiceAsync();
        await _storage.InsertAllDrugSearchResultsAsync([
            new() { Identifier = 101, Description = "Paracetamol 500 mg tabletter" },
            new() { Identifier = 102, Description = "Ibuprofen 400 mg tabletter" }
        ]);
        // With the update record valid to today, drug 101 is missing, and drug 102, modified
        // yesterday, is older than the refresh. The page must fetch both.
        await _storage.SaveOrUpdateUpdateInfoAsync(new UpdateInfo { DataValidTo = DateTime.Today });
        var old = DateTime.Today.AddDays(-1);
        await _storage.InsertDrugAsync(new Drug
        {
            LogicalId = 102, Name = "Ibuprofen 400 mg tabletter", EntityGeneratedDate = old, EntityModifiedDate = old, ZippedContent = [0]
        });

        foreach (var identifier in new[] { 101, 102 })
        {
            var page = RenderDrugPage(identifier);
            page.WaitForAssertion(() => Assert.Single(page.FindAll("h1#praeparatnavn")), TestApp.Patience);
            Assert.Empty(page.FindAll(".error"));
        }

        // Drug 101 is now stored under the search result's name, and 102 carries a modification
        // date of today or later, so the stale row was replaced.
        Assert.Equal("Paracetamol 500 mg tabletter", _storage.GetDrugByLogicalId(101).Name);
        Assert.True(_storage.GetDrugByLogicalId(102).EntityModifiedDate >= DateTime.Today);
    }

    [Fact]
    public async Task Drug_page_shows_an_error_for_a_drug_that_cannot_be_had()
    {
        await using var service = await TestApp.StartServiceAsync();

        var page = RenderDrugPage(999);

        page.WaitForAssertion(() => Assert.Equal("Præparatet kunne ikke vises", page.Find(".error h2").TextContent), TestApp.Patience);
        // A drug the service cannot supply must not leave a row behind.
        Assert.Null(_storage.GetDrugByLogicalId(999));
    }

    [Fact]
    public async Task External_link_opens_through_the_launcher()
    {
        var output = new StringWriter();
        var console = Console.Out;
        // The host's launcher prints the address it opens, so the console is captured. The old
        // writer is restored even on failure so that later tests write to the real console.
        Console.SetOut(output);
        try
        {
            await MainPage.HandleHrefClicked("https://www.example.org/indlaegsseddel/ibuprofen");
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("Launcher: https://www.example.org/indlaegsseddel/ibuprofen", output.ToString());
        // A link that is not absolute fails the call that the page script awaits.
        await Assert.ThrowsAsync<Exception>(() => MainPage.HandleHrefClicked("indlaegsseddel/ibuprofen"));
    }
}
