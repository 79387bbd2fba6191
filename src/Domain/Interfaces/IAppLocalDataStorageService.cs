/*
 * Defines the local store for drugs, drug search results and update info. Drugs can be looked up
 * by id, logical id or name, and inserted, updated or deleted one at a time or all at once.
 */
using dormelia.Domain.Models;
using dormelia.Domain.Models.RestServices;

namespace dormelia.Domain.Interfaces;

public interface IAppLocalDataStorageService
{
    Task DeleteDrugAsync(Drug drug);
    /// <summary>
    /// Returns nullable ints, so callers must allow for null entries.
    /// </summary>
    List<int?> GetAllDrugLogicalIds();
    List<string> GetAllDrugNames();
    List<Drug> GetAllDrugs();
    Drug GetDrugById(int id);
    Drug GetDrugByLogicalId(int logicalId);
    Task<Drug> GetDrugByLogicalIdAsync(int logicalId, DateTime dateTime);
    Drug GetDrugByName(string name);
    Task InsertDrugAsync(Drug drug);
    Task InsertAllDrugSearchResultsAsync(DrugSearchResult[] drugSearchResult);
    Task InsertAllDrugsAsync(Drug[] drugs);
    Task DeleteAllDrugSearchResultsAsync();
    Task DeleteAllDrugsAsync();
    Task<List<DrugSearchResult>> GetAllDrugSearchResultsAsync();
    Task UpdateDrugAsync(Drug drug);
    /// <summary>
    /// Dispose is declared as a plain member rather than inherited from IDisposable, so a using
    /// statement does not accept this interface type.
    /// </summary>
    void Dispose();
    UpdateInfo GetUpdateInfo();
    Task CommitDataValidToAsync(UpdateInfo updateInfo);
    Task SaveOrUpdateUpdateInfoAsync(UpdateInfo updateInfo);
    Task DeleteUpdateInfo();
}
