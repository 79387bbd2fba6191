/*
 * Keeps drugs, drug search results and the single update record in one SQLite database through
 * sqlite-net, and makes sure the three tables exist when it is built. Every call runs its work on
 * the one connection inside the same lock, so no two calls ever use it at once. The Task-returning
 * members run that same locked work on the thread pool, and their task completes when the work has
 * finished.
 */
using SQLite;
using dormelia.Domain.Interfaces;
using dormelia.Domain.Models;
using dormelia.Domain.Models.RestServices;

namespace dormelia.Services;
#nullable disable

/// <summary>
/// One SQLite connection behind a lock; the asynchronous members do the same work on the thread
/// pool.
/// </summary>
public class AppLocalDataStorageService : IAppLocalDataStorageService
{
    private readonly SQLiteConnection _database;
    private readonly object _lock = new();

    public AppLocalDataStorageService(string databasePath)
    {
        _database = new SQLiteConnection(databasePath);
        _database.CreateTable<Drug>();
        _database.CreateTable<DrugSearchResult>();
        _database.CreateTable<UpdateInfo>();
    }

    private T Locked<T>(Func<SQLiteConnection, T> work)
    {
        lock (_lock)
        {
            return work(_database);
        }
    }

    /// <summary>
    /// Task.Run moves the blocking SQLite call off the caller's thread, but the work still takes
    /// the shared lock there, so synchronous and asynchronous calls wait for each other.
    /// </summary>
    private Task<T> LockedAsync<T>(Func<SQLiteConnection, T> work) => Task.Run(() => Locked(work));

    public Task DeleteDrugAsync(Drug drug) => LockedAsync(db => db.Delete(drug));

    public List<int?> GetAllDrugLogicalIds() => Locked(db => db.QueryScalars<int?>("select LogicalId from Drug"));

    public List<string> GetAllDrugNames() => Locked(db => db.QueryScalars<string>("select Name from Drug"));

    public List<Drug> GetAllDrugs() => Locked(db => db.Table<Drug>().ToList());

    public Drug GetDrugById(int id) => GetDrugByLogicalId(id);

    /// <summary>
    /// Find matches Drug's primary key and gives null when no row matches.
    /// </summary>
    public Drug GetDrugByLogicalId(int logicalId) => Locked(db => db.Find<Drug>(logicalId));

    /// <summary>
    /// Only a drug modified at or after dateTime is returned, so an older copy gives null, just as
    /// a missing one does. For example, a row modified yesterday, asked for with today's date,
    /// gives null.
    /// </summary>
    public Task<Drug> GetDrugByLogicalIdAsync(int logicalId, DateTime dateTime) => LockedAsync(db =>
        db.Table<Drug>().FirstOrDefault(drug => drug.LogicalId == logicalId && drug.EntityModifiedDate >= dateTime));

    /// <summary>
    /// When several drugs share the name, only the first one found is returned; when none has it,
    /// the result is null.
    /// </summary>
    public Drug GetDrugByName(string name) => Locked(db => db.Table<Drug>().FirstOrDefault(drug => drug.Name == name));

    public Task InsertDrugAsync(Drug drug) => LockedAsync(db => db.Insert(drug));

    public Task InsertAllDrugSearchResultsAsync(DrugSearchResult[] drugSearchResult) => LockedAsync(db => db.InsertAll(drugSearchResult));

    public Task InsertAllDrugsAsync(Drug[] drugs) => LockedAsync(db => db.InsertAll(drugs));

    public Task DeleteAllDrugSearchResultsAsync() => LockedAsync(db => db.DeleteAll<DrugSearchResult>());

    public Task DeleteAllDrugsAsync() => LockedAsync(db => db.DeleteAll<Drug>());

    public Task<List<DrugSearchResult>> GetAllDrugSearchResultsAsync() => LockedAsync(db => db.Table<DrugSearchResult>().ToList());

    public Task UpdateDrugAsync(Drug drug) => LockedAsync(db => db.Update(drug));

    /// <summary>
    /// Closing under the lock keeps the connection from being disposed in the middle of another
    /// call. The true is only there because Locked needs a result.
    /// </summary>
    public void Dispose() => Locked(db =>
    {
        db.Dispose();
        return true;
    });

    /// <summary>
    /// The single UpdateInfo row, or null when none is stored.
    /// </summary>
    public UpdateInfo GetUpdateInfo() => Locked(db => db.Table<UpdateInfo>().FirstOrDefault());

    public Task CommitDataValidToAsync(UpdateInfo updateInfo) => SaveOrUpdateUpdateInfoAsync(updateInfo);

    /// <summary>
    /// InsertOrReplace replaces a row with the same UpdateInfo primary key, or adds one when there
    /// is none.
    /// </summary>
    public Task SaveOrUpdateUpdateInfoAsync(UpdateInfo updateInfo) => LockedAsync(db => db.InsertOrReplace(updateInfo));

    public Task DeleteUpdateInfo() => LockedAsync(db => db.DeleteAll<UpdateInfo>());
}
