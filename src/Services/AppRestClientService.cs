/*
 * Fetches drug data from one remote service and turns it into app models, building a fresh
 * gzip-decompressing client for every request. The drug list and the search list come through a
 * streamed read that returns an empty string on a failed status. A single drug is read directly,
 * stripped of its XML namespace, gzip-compressed through IAppGzipService and wrapped in a Drug.
 * Search text is rewritten and parsed by IAppAllDrugsXmlParserService, and the result is also kept
 * in ResultDrugSearchInfoStructure.
 */
using System.Net.Http.Headers;
using Microsoft.Maui.ApplicationModel.Communication;
using dormelia.Classes;
using dormelia.Domain.Interfaces;
using dormelia.Domain.Models;
using dormelia.Domain.Models.RestServices;

namespace dormelia.Services;
#nullable disable

internal class AppRestClientService : IAppRestClientService
{
    private readonly IAppGzipService AppGzipService;
    private readonly IAppAllDrugsXmlParserService AppAllDrugsXmlParserService;
    private readonly IAppLocalFileStorageService AppLocalFileStorageService;
    /// <summary>
    /// Set to an empty structure when a search starts, so it stays empty if fetching or parsing
    /// throws.
    /// </summary>
    public DrugSearchInfoStructure ResultDrugSearchInfoStructure { get; private set; }

    private const string AllDrugsSearchUrl =
        "https://webservices.drugdata.example/V2/PRO/Praeparat/ProDrugSearchService.svc/rest/ListAll/API_USER/API_PASSWORD/false";
    private const string DrugUrl =
        "https://webservices.drugdata.example/V2/PRO/Praeparat/ProDrugDescriptionService.svc/rest/GetByDliDrugIdentifier/API_USER/API_PASSWORD/";

    private const string AllDrugsUrl =
        "https://webservices.drugdata.example/V2/PRO/Praeparat/ProDrugDescriptionAllService.svc/rest/GetAll/API_USER/API_PASSWORD";

    private const string ServiceAddress = "https://webservices.drugdata.example";

    /// <summary>
    /// DRUGDATA_SERVICE_URL, when set, takes the place of the service's address in url.
    /// </summary>
    private static string AtService(string url) =>
        url.Replace(ServiceAddress, Environment.GetEnvironmentVariable("DRUGDATA_SERVICE_URL") ?? ServiceAddress);

    public AppRestClientService(IAppGzipService appGzipService, IAppAllDrugsXmlParserService appAllDrugsXmlParserService, IAppLocalFileStorageService appLocalFileStorageService)
    {
        AppGzipService = appGzipService;
        AppAllDrugsXmlParserService = appAllDrugsXmlParserService;
        AppLocalFileStorageService = appLocalFileStorageService;
    }

    /// <summary>
    /// Reads the body as a stream once the headers arrive, with a five-minute timeout instead of
    /// the builder's 100-second default. A failed status returns an empty string, while network
    /// errors propagate.
    /// </summary>
    public static async Task<string> GetStreamedRestResponse(string url)
    {
        var content = string.Empty;

        using var client = HttpClientBuilder
        .DecompressionHttpClient()
        .SetTimeout(TimeSpan.FromMinutes(5))
        .Build();
        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            
        using var response = await client.GetAsync(new Uri(url), HttpCompletionOption.ResponseHeadersRead);

        if (response.IsSuccessStatusCode)
        {
            await using var streamRes = await response.Content.ReadAsStreamAsync();
            using var streamReader = new StreamReader(streamRes);
            content = await streamReader.ReadToEndAsync();
        }
        return content;
    }

    public async Task<string> GetAllDrugsAsync()
    {
        return await GetStreamedRestResponse(AtService(AllDrugsUrl));
        
    }

    public async Task<Drug> GetDrugAsync(int? logicalId, string name)
    {
        // A null id throws before any request is made; otherwise the id becomes the last path
        // segment, so id 42 ends the path in /42.
        ArgumentNullException.ThrowIfNull(logicalId);

        var drugUri = new Uri($"{AtService(DrugUrl)}{logicalId}");

        // Keeps the builder's 100-second default timeout, unlike the streamed calls.
        using var client = HttpClientBuilder
            .DecompressionHttpClient()
            .Build();
        using var response = await client.GetAsync(drugUri);

        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException($"Request failed with status {response.StatusCode}");

        string drugXml = await response.Content.ReadAsStringAsync();
        // Drops the default namespace declaration by exact match, leading space included, so the
        // stored XML carries unqualified element names.
        drugXml = drugXml.Replace(" xmlns=\"http://www.drugdata.example/Services\"", "");
        var compressedResult = await AppGzipService.ToGzipAsync(drugXml);
        if (compressedResult.Result.Value is null)
            throw new InvalidOperationException("Gzip compression failed.");

        return new Drug
        {
            LogicalId = logicalId,
            Name = name,
            EntityGeneratedDate = DateTime.Now,
            EntityModifiedDate = DateTime.Now,
            ZippedContent = compressedResult.Result.Value
        };

    }

    public async Task<DrugSearchInfoStructure> GetAllDrugsSearchAsync()
    {
        ResultDrugSearchInfoStructure = new DrugSearchInfoStructure();
        // An empty string from a failed status still goes through the rewrites and into the
        // parser.
        var serializedString = await GetStreamedRestResponse(AtService(AllDrugsSearchUrl));

        serializedString = serializedString.Replace(" xmlns=\"http://www.drugdata.example/Services\"", "");
        // These exact, whitespace-sensitive replacements remove one wrapping level:
        // <DrugSearchResults><DrugSearchResult><X/></DrugSearchResult></DrugSearchResults> becomes
        // <DrugSearchResults><X/></DrugSearchResults>.
        serializedString = serializedString.Replace("<DrugSearchResults><DrugSearchResult>", "<DrugSearchResults>");
        serializedString = serializedString.Replace("</DrugSearchResult></DrugSearchResults>", "</DrugSearchResults>");
        
        ResultDrugSearchInfoStructure = await AppAllDrugsXmlParserService.ParseAllDrugSearchResultDrugXmlAsync(serializedString);

        return ResultDrugSearchInfoStructure;
    }

}
