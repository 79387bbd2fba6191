/*
 * Tests the XML parser service on its own, with a real gzip service and an SQLite storage in a new
 * temporary folder that Dispose deletes. One test reads a search document into its results in
 * document order. The other reads an all-drugs document: each array with an EntityId becomes a
 * drug named by its heading, and its zipped content is that array wrapped as a single drug
 * description.
 */
using dormelia.Services;

namespace dormelia.Tests;

public class ParserTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder and database.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly AppLocalDataStorageService _storage;
    private readonly AppGzipService _gzip = new();
    private readonly AppAllDrugsXmlParserService _parser;

    public ParserTests()
    {
        _storage = new AppLocalDataStorageService(Path.Combine(_folder, "test.db3"));
        _parser = new AppAllDrugsXmlParserService(_gzip, _storage);
    }

    public void Dispose()
    {
        // The connection is closed first so that the database file is no longer in use when the
        // folder is deleted.
        _storage.Dispose();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task Search_document_gives_its_results()
    {
        // The shape after AppRestClientService has dropped the namespace and the extra wrapper.
        var xml = "<DrugSearchInfoStructure><ValidTo.Date>2026-12-20</ValidTo.Date><DrugSearchResults>"
                  + "<DrugSearchResult><Identifier>101</Identifier><Description>Paracetamol 500 mg</Description></DrugSearchResult>"
                  + "<DrugSearchResult><Identifier>102</Identifier><Description>Ibuprofen 400 mg</Description></DrugSearchResult>"
                  + "</DrugSearchResults></DrugSearchInfoStructure>";

        var results = (await _parser.ParseAllDrugSearchResultDrugXmlAsync(xml)).DrugSearchResults!;

        Assert.Equal([101, 102], results.Select(result => result.Identifier));
        Assert.Equal("Ibuprofen 400 mg", results[1].Description);
    }

    /// <summary>
    /// Builds one drug array. The entityId markup goes into the first field ahead of its heading
    /// Text, so a caller can leave the EntityId out by passing no markup.
    /// </summary>
    private static string Array(string entityId, string name) =>
        "<ArrayOfFormattedTextFieldStructure><FormattedTextFieldStructure>" + entityId
        + $"<Text><h1 id=\"praeparatnavn\">{name}</h1></Text></FormattedTextFieldStructure>"
        + "<FormattedTextFieldStructure><Text><p>Tekst</p></Text></FormattedTextFieldStructure></ArrayOfFormattedTextFieldStructure>";

    [Fact]
    public async Task All_drugs_document_gives_named_drugs_with_their_zipped_description()
    {
        // The middle array has no EntityId and must not become a drug. The drugs are sorted by
        // LogicalId so the checks do not depend on the order the parser returns them in.
        var xml = "<DrugDescriptionStructureAll xmlns=\"http://www.drugdata.example/Services\"><DrugDescriptionStructures>"
                  + Array("<Name>EntityId</Name><Value>101</Value>", "Paracetamol 500 mg")
                  + Array("", "Uden id")
                  + Array("<Name>EntityId</Name><Value>102</Value>", "Ibuprofen 400 mg")
                  + "</DrugDescriptionStructures></DrugDescriptionStructureAll>";

        var drugs = (await _parser.ParseAllDrugsXmlAsync(xml)).OrderBy(drug => drug.LogicalId).ToArray();

        Assert.Equal([101, 102], drugs.Select(drug => drug.LogicalId));
        Assert.Equal("Paracetamol 500 mg", drugs[0].Name);
        // drugs[1] is drug 102. Unzipped, its content is the array wrapped in
        // DrugDescriptionStructure and FormattedTextFieldStructures, with no namespace declaration
        // on the outer element.
        var description = await _gzip.FromGzipAsync(drugs[1].ZippedContent);
        Assert.StartsWith("<DrugDescriptionStructure><FormattedTextFieldStructures><ArrayOfFormattedTextFieldStructure>", description);
        Assert.EndsWith("</ArrayOfFormattedTextFieldStructure></FormattedTextFieldStructures></DrugDescriptionStructure>", description);
        Assert.Contains("Ibuprofen 400 mg", description);
    }
}
