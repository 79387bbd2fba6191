/*
 * Declares asynchronous parsing of XML text either into an array of Drug records or into a
 * DrugSearchInfoStructure.
 */
using System.Threading.Tasks;
using dormelia.Domain.Models;
using dormelia.Domain.Models.RestServices;

namespace dormelia.Domain.Interfaces
{
    public interface IAppAllDrugsXmlParserService
    {
        Task<Drug[]> ParseAllDrugsXmlAsync(string xml);

        Task<DrugSearchInfoStructure> ParseAllDrugSearchResultDrugXmlAsync(string xml);
    }
}
