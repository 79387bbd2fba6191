/*
 * Contract for fetching drug search data, one drug by logical id and name, or all drugs as a
 * string.
 */
using dormelia.Domain.Models;
using dormelia.Domain.Models.RestServices;

namespace dormelia.Domain.Interfaces;

public interface IAppRestClientService
{
    DrugSearchInfoStructure ResultDrugSearchInfoStructure { get; }
    Task<DrugSearchInfoStructure> GetAllDrugsSearchAsync();
    Task<Drug> GetDrugAsync(int? logicalId, string name);
    Task<string> GetAllDrugsAsync();
}
