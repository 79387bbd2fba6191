/*
 * Runs the local data storage service against a real database file in a temporary folder. It
 * checks drugs, search results and update info through insert, query, update and delete. Each test
 * starts from an empty database, and the folder is deleted afterwards.
 */
using dormelia.Domain.Models;
using dormelia.Domain.Models.RestServices;
using dormelia.Services;

namespace dormelia.Tests;

public class StorageTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own folder and no data is
    /// shared.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly AppLocalDataStorageService _storage;

    public StorageTests() => _storage = new AppLocalDataStorageService(Path.Combine(_folder, "test.db3"));

    public void Dispose()
    {
        // The storage is disposed before the folder is deleted, so the database file is released
        // first.
        _storage.Dispose();
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// Generated and modified dates get the same time, so the time bound in the lookups below is
    /// met exactly at that time.
    /// </summary>
    private static Drug NewDrug(int id, string name, DateTime modified) => new()
    {
        LogicalId = id, Name = name, EntityGeneratedDate = modified, EntityModifiedDate = modified, ZippedContent = [1, 2, 3]
    };

    [Fact]
    public async Task Drugs_are_stored_found_updated_and_deleted()
    {
        var modified = new DateTime(2026, 12, 1, 10, 0, 0);
        await _storage.InsertAllDrugsAsync([NewDrug(1, "Ibuprofen", modified), NewDrug(2, "Paracetamol", modified)]);
        await _storage.InsertDrugAsync(NewDrug(3, "Cetirizin", modified));

        Assert.Equal("Paracetamol", _storage.GetDrugByLogicalId(2).Name);
        Assert.Equal(3, _storage.GetDrugByName("Cetirizin").LogicalId);
        Assert.Equal(["Cetirizin", "Ibuprofen", "Paracetamol"], _storage.GetAllDrugNames().Order());
        Assert.Equal([1, 2, 3], _storage.GetAllDrugLogicalIds().Order());

        // Only a drug modified at or after the given time counts.
        Assert.NotNull(await _storage.GetDrugByLogicalIdAsync(1, modified));
        // One second past its modification time, drug 1 no longer qualifies.
        Assert.Null(await _storage.GetDrugByLogicalIdAsync(1, modified.AddSeconds(1)));

        var drug = _storage.GetDrugById(1);
        drug.EntityModifiedDate = modified.AddDays(1);
        await _storage.UpdateDrugAsync(drug);
        // With its modified date moved a day forward, the same bound finds it again, which shows
        // the update was stored.
        Assert.NotNull(await _storage.GetDrugByLogicalIdAsync(1, modified.AddSeconds(1)));

        await _storage.DeleteDrugAsync(drug);
        Assert.Null(_storage.GetDrugByLogicalId(1));
        await _storage.DeleteAllDrugsAsync();
        Assert.Empty(_storage.GetAllDrugs());
    }

    [Fact]
    public async Task Search_results_are_replaced_as_a_whole()
    {
        await _storage.InsertAllDrugSearchResultsAsync([new() { Identifier = 7, Description = "Amoxicillin" }]);
        Assert.Equal("Amoxicillin", Assert.Single(await _storage.GetAllDrugSearchResultsAsync()).Description);

        await _storage.DeleteAllDrugSearchResultsAsync();
        Assert.Empty(await _storage.GetAllDrugSearchResultsAsync());
    }

    [Fact]
    public async Task UpdateInfo_is_one_row()
    {
        Assert.Null(_storage.GetUpdateInfo());

        // The second save replaces the first, so GetUpdateInfo returns 13 December rather than 20
        // December.
        await _storage.CommitDataValidToAsync(new UpdateInfo { DataValidTo = new DateTime(2026, 12, 20) });
        await _storage.SaveOrUpdateUpdateInfoAsync(new UpdateInfo { DataValidTo = new DateTime(2026, 12, 13) });
        Assert.Equal(new DateTime(2026, 12, 13), _storage.GetUpdateInfo().DataValidTo);

        await _storage.DeleteUpdateInfo();
        Assert.Null(_storage.GetUpdateInfo());
    }
}
