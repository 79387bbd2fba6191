/*
 * Turns drug service XML into domain objects. One method reads the search index into
 * DrugSearchResult items and also stores the data's valid-to date through the local storage
 * service. The other cuts the full drug XML into text fragments and reads a name and logical id
 * from each fragment's first formatted-text structure. It keeps the whole fragment gzipped on the
 * Drug. Fragments are handled in parallel and collected in a concurrent bag, so the returned array
 * has no set order.
 */
using dormelia.Domain.Interfaces;
using dormelia.Domain.Models;
using dormelia.Domain.Models.RestServices;
using System.Collections.Concurrent;
using System.Xml;

namespace dormelia.Services;

public class AppAllDrugsXmlParserService : IAppAllDrugsXmlParserService
{
    private readonly IAppGzipService _appGzipService;
    private readonly IAppLocalDataStorageService _appLocalDataStorageService;
    private static readonly string[] separator = ["<ArrayOfFormattedTextFieldStructure>"];

    public AppAllDrugsXmlParserService(IAppGzipService appGzipService, IAppLocalDataStorageService appLocalDataStorageService)
    {
        _appGzipService = appGzipService;
        _appLocalDataStorageService = appLocalDataStorageService;
    }

    public async Task<DrugSearchInfoStructure> ParseAllDrugSearchResultDrugXmlAsync(string xml)
    {
        var drugSearchInfoStructure = new DrugSearchInfoStructure();
        var drugSearchResults = new List<DrugSearchResult>();

        await Task.Run(async () =>
        {
            // The default namespace is stripped so that the bare XPath names below match, since
            // XPath matches namespaced elements only through a prefix.
            xml = xml.Replace(" xmlns=\"http://www.medicin.dk/Services\"", "");
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);

            // The first ValidTo.Date element anywhere in the document gives the stored valid-to
            // value, which is converted to local time and committed before the results are read.
            var validToNode = xmlDocument.SelectSingleNode("//ValidTo.Date");

            if (validToNode != null)
            {
                DateTime.TryParse(validToNode.InnerText, out var validTo);
                await _appLocalDataStorageService.CommitDataValidToAsync(new UpdateInfo
                {
                    DataValidTo = validTo.ToLocalTime()
                });
            }

            var searchResultNodes = xmlDocument.SelectNodes("//DrugSearchResult");

            if (searchResultNodes != null)
            {
                foreach (XmlNode searchResultNode in searchResultNodes)
                {
                    // A missing Identifier gives null text, which Convert.ToInt32 turns into 0;
                    // non-integer text throws FormatException and ends the whole parse.
                    var drugSearchResult = new DrugSearchResult
                    {
                        Description = searchResultNode?.SelectSingleNode("Description")?.InnerText,
                        Identifier = Convert.ToInt32(searchResultNode?.SelectSingleNode("Identifier")?.InnerText)
                    };

                    drugSearchResults.Add(drugSearchResult);
                }
            }

            drugSearchInfoStructure.DrugSearchResults = drugSearchResults.ToArray();
        });
        return drugSearchInfoStructure;
    }

    public async Task<Drug[]> ParseAllDrugsXmlAsyncByXmlReader(string xml)
    {
        var settings = new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Ignore,
            IgnoreWhitespace = true
        };
        var drugs = new ConcurrentBag<Drug>();

        // Fragments are cut at the array opening tag, and each one is parsed on its own by the
        // loop below.
        var xmlFragments = await Classes.StringSplitter.SplitAsync(xml, separator[0]);

        // The concurrent bag is needed because up to one worker per processor adds drugs at the
        // same time.
        await Parallel.ForEachAsync(xmlFragments,
            new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount },
            async (xmlFragment, _) =>
            {
                if (string.IsNullOrWhiteSpace(xmlFragment)) return;

                xmlFragment = "<ArrayOfFormattedTextFieldStructure>" + xmlFragment;
                if (xmlFragment.EndsWith("</DrugDescriptionStructures></DrugDescriptionStructureAll>"))
                {
                    xmlFragment =
                        xmlFragment.Replace("</DrugDescriptionStructures></DrugDescriptionStructureAll>", "");
                }

                // Only the first structure is read for name and id. Example, with A as the array
                // tag and F as the structure tag: "<A><F>x</F><F>y</F>" split on "<F>" gives
                // ["<A>", "x</F>", "y</F>"], so element is "<F>x</F>". A fragment with no
                // structure tag gives fewer than two parts and is skipped.
                var structureSplit =
                    xmlFragment.Split("<FormattedTextFieldStructure>", StringSplitOptions.RemoveEmptyEntries);
                if (structureSplit.Length < 2) return;

                var element = "<FormattedTextFieldStructure>" + structureSplit[1];

                var aDrug = new Drug
                {
                    EntityGeneratedDate = DateTime.Now,
                    EntityModifiedDate = DateTime.Now
                };

                using (var stringReader = new StringReader(element))
                using (var reader = XmlReader.Create(stringReader, settings))
                {
                    var isEntityId = false;
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element) continue;

                        if (reader is { Name: "h1" } && reader.GetAttribute("id") == "praeparatnavn")
                        {
                            aDrug.Name = reader.ReadInnerXml();
                        }

                        // ReadElementContentAsString leaves the reader on the node after Name, so
                        // a Value right after it is caught by the next check in this same pass.
                        if (reader.Name == "Name" && reader.ReadElementContentAsString() == "EntityId")
                        {
                            isEntityId = true;
                        }

                        // A non-integer Value leaves LogicalId unset, and the flag is cleared
                        // either way.
                        if (isEntityId && reader.Name == "Value")
                        {
                            if (int.TryParse(reader.ReadElementContentAsString(), out var id))
                            {
                                aDrug.LogicalId = id;
                            }

                            isEntityId = false;
                        }

                        if (aDrug.Name != null && aDrug.LogicalId != null)
                        {
                            break;
                        }
                    }
                }

                if (!xmlFragment.Contains("<FormattedTextFieldStructure>")) return;

                // A fragment lacking a name or an id gives no Drug. The gzipped content is the
                // whole fragment with every structure in it, not only the first one that was read.
                if (aDrug.Name != null && aDrug.LogicalId != null)
                {
                    var drugToZip = "<DrugDescriptionStructure><FormattedTextFieldStructures>" + xmlFragment +
                                    "</FormattedTextFieldStructures></DrugDescriptionStructure>";
                    var gZipResult = await _appGzipService.ToGzipAsync(drugToZip);
                    aDrug.ZippedContent = gZipResult.Result.Value;
                    drugs.Add(aDrug);
                }
            });

        return drugs.ToArray();
    }


    public async Task<Drug[]> ParseAllDrugsXmlAsync(string xml)
    {
        return await ParseAllDrugsXmlAsyncByXmlReader(xml);
    }
}
