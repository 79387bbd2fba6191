// Replacement for the drug-data REST service, which can't be reached from here: answers the routes that
// AppRestClientService asks and the connectivity probe, built from the drug files in data/.
using System.Security;
using System.Xml;

namespace DrugData;

public static class DrugDataServer
{
    private const string Namespace = "http://www.drugdata.example/Services";

    private record DrugFile(int Id, string Name, string Array);

    public static async Task<WebApplication> StartAsync(string url)
    {
        var drugs = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*.xml").Order().Select(Read).ToList();

        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var server = builder.Build();
        const string rest = "/V2/PRO/Praeparat/{service}/rest";

        server.MapGet("/generate_204", () => Results.NoContent());
        server.MapGet(rest + "/ListAll/{user}/{password}/{flag}", () => Xml(
            $"<DrugSearchInfoStructure xmlns=\"{Namespace}\"><ValidTo.Date>{DateTime.Today.AddDays(7):yyyy-MM-dd}</ValidTo.Date>"
            + "<DrugSearchResults><DrugSearchResult>"
            + string.Concat(drugs.Select(drug =>
                $"<DrugSearchResult><Identifier>{drug.Id}</Identifier><Description>{SecurityElement.Escape(drug.Name)}</Description></DrugSearchResult>"))
            + "</DrugSearchResult></DrugSearchResults></DrugSearchInfoStructure>"));
        server.MapGet(rest + "/GetAll/{user}/{password}", () => Xml(
            $"<DrugDescriptionStructureAll xmlns=\"{Namespace}\"><DrugDescriptionStructures>"
            + string.Concat(drugs.Select(drug => drug.Array))
            + "</DrugDescriptionStructures></DrugDescriptionStructureAll>"));
        server.MapGet(rest + "/GetByDliDrugIdentifier/{user}/{password}/{id:int}", (int id) =>
            drugs.FirstOrDefault(drug => drug.Id == id) is { } drug
                ? Xml($"<DrugDescriptionStructure xmlns=\"{Namespace}\"><FormattedTextFieldStructures>{drug.Array}</FormattedTextFieldStructures></DrugDescriptionStructure>")
                : Results.NotFound());

        await server.StartAsync();
        return server;
    }

    private static IResult Xml(string xml) => Results.Text(xml, "application/xml; charset=utf-8");

    /// <summary>
    /// A drug file holds one ArrayOfFormattedTextFieldStructure: its EntityId field and praeparatnavn
    /// heading give the id and the name.
    /// </summary>
    private static DrugFile Read(string path)
    {
        var array = File.ReadAllText(path).Trim();
        var document = new XmlDocument();
        document.LoadXml(array);
        var id = document.SelectSingleNode("//FormattedTextFieldStructure[Name='EntityId']/Value")!.InnerText;
        var name = document.SelectSingleNode("//h1[@id='praeparatnavn']")!.InnerText;
        return new DrugFile(int.Parse(id), name, array);
    }
}
