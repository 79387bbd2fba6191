/*
 * Runs the full refresh of local drug data. The search index and the full drug XML are fetched
 * through the REST client, and the XML is parsed into Drug objects. Local tables are then replaced
 * through the storage service. Progress goes to the shared App.LoadingConfiguration. While a load
 * runs, the static App.DataLoadInProgress flag makes the two guarded variants return at once. The
 * variants differ in error handling, step counting and when the flags are cleared.
 */
using dormelia.Domain.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace dormelia.Services;

public class AppAsyncDataLoaderService : IAppAsyncDataLoaderService
{
    private readonly IAppLocalDataStorageService _appLocalDataStorageService;
    private readonly IAppRestClientService _appRestClientService;
    private readonly IAppAllDrugsXmlParserService _appAllDrugsXmlParserService;

    public AppAsyncDataLoaderService(IAppLocalDataStorageService appLocalDataStorageService,
        IAppRestClientService appRestClientService, IAppAllDrugsXmlParserService appAllDrugsXmlParserService)
    {
        _appLocalDataStorageService = appLocalDataStorageService;
        _appRestClientService = appRestClientService;
        _appAllDrugsXmlParserService = appAllDrugsXmlParserService;
    }

    /// <summary>
    /// Posts the title change to the main thread and returns without waiting, so the title can lag
    /// behind the step counter, which is set on the calling thread.
    /// </summary>
    private static void UpdateLoadingConfiguration(string txt)
    {
        MainThread.BeginInvokeOnMainThread(() => { App.LoadingConfiguration.Title = txt; });
    }

    public async Task StartProcessAsync()
    {
        // A call made while a load runs returns at once, without waiting for that load to end.
        if (App.DataLoadInProgress)
        {
            return;
        }
        
        App.DataLoadInProgress = true;
        App.LoadingConfiguration.IsLoading = true;
        // Six CurrentStep increments follow on a successful run, one per stage including "Færdig";
        // counting starts again at each run, a resume's too.
        App.LoadingConfiguration.TotalSteps = 6;
        App.LoadingConfiguration.CurrentStep = 0;
        
        try
        {
            
            App.LoadingConfiguration.CurrentStep++;
            UpdateLoadingConfiguration("Henter og gemmer søge data...");
            var drugSearchInfoStructure = await _appRestClientService.GetAllDrugsSearchAsync();
            
            if (drugSearchInfoStructure.DrugSearchResults != null)
            {
                // Search results are replaced as soon as they arrive, so they stay replaced even
                // if a later step fails or returns early.
                await _appLocalDataStorageService.DeleteAllDrugSearchResultsAsync();
                await _appLocalDataStorageService.InsertAllDrugSearchResultsAsync(drugSearchInfoStructure
                    .DrugSearchResults);
            }
            
            App.LoadingConfiguration.CurrentStep++;
            UpdateLoadingConfiguration("Henter præparat data...");
            var allDrugsXml = await _appRestClientService.GetAllDrugsAsync();
            
            // A blank response keeps the old drug table, and the run still saves update info and
            // finishes.
            if (!string.IsNullOrWhiteSpace(allDrugsXml))
            {
                App.LoadingConfiguration.CurrentStep++;
                UpdateLoadingConfiguration("Læser præparat data...");
                var drugs = await _appAllDrugsXmlParserService.ParseAllDrugsXmlAsync(allDrugsXml);
                
                // Returning here or at the next check leaves the old drugs and the old update info
                // in place. The finally block still clears the flags, and the step counter stops
                // short of six.
                if (drugs.Length == 0)
                {
                    return;
                }
    
                // LogicalId is nullable, and a null compares false with 0 and drops out. Example:
                // ids 5, 0 and null give a count of 1. The list only decides whether to go on,
                // because every parsed drug is inserted.
                var drugsWithValidIds = drugs
                    .Select(drug => drug.LogicalId)
                    .Where(id => id > 0)
                    .ToList();
    
                if (drugsWithValidIds.Count == 0) 
                { 
                    return;
                }
                
                App.LoadingConfiguration.CurrentStep++;
                UpdateLoadingConfiguration("Opdaterer databasen...");
                // The delete runs only after parsing has given at least one positive id.
                await _appLocalDataStorageService.DeleteAllDrugsAsync();
                App.LoadingConfiguration.CurrentStep++;
                UpdateLoadingConfiguration("Gemmer præparat data...");
                await _appLocalDataStorageService.InsertAllDrugsAsync(drugs);
            }

            // Stores today's local date at midnight as the valid-to value, whether or not the
            // drugs were replaced.
            await _appLocalDataStorageService.SaveOrUpdateUpdateInfoAsync(new Domain.Models.UpdateInfo
            {
                DataValidTo = DateTime.Now.Date
            });

            App.LoadingConfiguration.CurrentStep++;
            UpdateLoadingConfiguration("Færdig...");
            
            App.LastMedicinesSearchLoad = null;
        }
        catch (Exception ex)
        {
            // On any failure the stored update info is removed, and then the exception is rethrown
            // wrapped, with the original as the inner exception. If that delete throws, its
            // exception reaches the caller instead.
            await _appLocalDataStorageService.DeleteUpdateInfo();
            throw new ApplicationException("Fejl under dataload-processen.", ex);
        }
        finally
        {
            App.DataLoadInProgress = false;
            App.LoadingConfiguration.IsLoading = false;
        }
    }


    /// <summary>
    /// This variant swallows every exception and never resets CurrentStep, so the count grows
    /// across runs. It also holds the flags for two minutes after it ends.
    /// </summary>
    public async Task StartProcessAsync1()
    {
        if (App.DataLoadInProgress)
        {
            return;
        }
        
        try
        {
            App.DataLoadInProgress = true;
            App.LoadingConfiguration.IsLoading = true;
            App.LoadingConfiguration.TotalSteps = 6;
            
            App.LoadingConfiguration.CurrentStep++;
            UpdateLoadingConfiguration("Henter og gemmer søge data...");
            var drugSearchInfoStructure = await _appRestClientService.GetAllDrugsSearchAsync();
            
            if (drugSearchInfoStructure.DrugSearchResults != null)
            {
                await _appLocalDataStorageService.DeleteAllDrugSearchResultsAsync();
                await _appLocalDataStorageService.InsertAllDrugSearchResultsAsync(drugSearchInfoStructure
                    .DrugSearchResults);
            }
            
            App.LoadingConfiguration.CurrentStep++;
            UpdateLoadingConfiguration("Henter præparat data...");
            var allDrugsXml = await _appRestClientService.GetAllDrugsAsync();
            if (!string.IsNullOrWhiteSpace(allDrugsXml))
            {
                App.LoadingConfiguration.CurrentStep++;
                UpdateLoadingConfiguration("Læser præparat data...");
                var drugs = await _appAllDrugsXmlParserService.ParseAllDrugsXmlAsync(allDrugsXml);

                // OfType<int> keeps every non-null id, zero and negatives included, so an empty
                // parse result gives a count of 0 and returns here.
                var drugsWithValidIds = drugs
                    .Select(drug => drug.LogicalId)
                    .OfType<int>()
                    .ToList();
    
                if (drugsWithValidIds.Count == 0) 
                { 
                    return;
                }
                    
                
                App.LoadingConfiguration.CurrentStep++;
                UpdateLoadingConfiguration("Opdaterer databasen...");
                await _appLocalDataStorageService.DeleteAllDrugsAsync();
                App.LoadingConfiguration.CurrentStep++;
                UpdateLoadingConfiguration("Gemmer præparat data...");
                await _appLocalDataStorageService.InsertAllDrugsAsync(drugs);
            }

            // DateTime.Now.Date already has local Kind, so ToLocalTime returns it unchanged.
            await _appLocalDataStorageService.SaveOrUpdateUpdateInfoAsync(new Domain.Models.UpdateInfo
            {
                DataValidTo = DateTime.Now.Date.ToLocalTime()
            });

            App.LoadingConfiguration.CurrentStep++;
            UpdateLoadingConfiguration("Færdig...");
            App.DataLoadInProgress = false;
            App.LoadingConfiguration.IsLoading = false;
        }
        catch
        {
            await _appLocalDataStorageService.DeleteUpdateInfo();
        }
        finally
        {
            // This task is awaited, so the call completes only after the 120000 ms delay. Until
            // then the flags stay set after a failure, and after a success they are cleared a
            // second time at the end.
            await Task.Run(async () =>
            {
                await Task.Delay(120000);
                App.DataLoadInProgress = false;
                App.LoadingConfiguration.IsLoading = false;
            });
        }
    }
    
    /// <summary>
    /// Variant without a re-entry guard, whose errors reach the caller once the flags are cleared;
    /// the drug table is deleted before parsing.
    /// </summary>
    public async Task StartProcessAsyncOLD()
    {
        App.DataLoadInProgress = true;
        App.LoadingConfiguration.IsLoading = true;
        App.LoadingConfiguration.TotalSteps = 6;
        
        try
        {
            var drugSearchInfoStructure = await _appRestClientService.GetAllDrugsSearchAsync();
        
            if (drugSearchInfoStructure.DrugSearchResults != null)
            {
                // Example: 500 search results give TotalSteps 6500, while the six increments of
                // 1000 below add 6000 to CurrentStep.
                App.LoadingConfiguration.TotalSteps = drugSearchInfoStructure.DrugSearchResults.Length + 6000;
            }
        
            App.LoadingConfiguration.CurrentStep += 1000;
            UpdateLoadingConfiguration("Henter og gemmer søge data...");
        
            if (drugSearchInfoStructure.DrugSearchResults != null)
            {
                await _appLocalDataStorageService.DeleteAllDrugSearchResultsAsync();
                await _appLocalDataStorageService.InsertAllDrugSearchResultsAsync(drugSearchInfoStructure
                    .DrugSearchResults);
            }
        
            App.LoadingConfiguration.CurrentStep += 1000;
            UpdateLoadingConfiguration("Henter præparat data...");
            var allDrugsXml = await _appRestClientService.GetAllDrugsAsync();
            if (!string.IsNullOrWhiteSpace(allDrugsXml))
            {
                App.LoadingConfiguration.CurrentStep += 1000;
                UpdateLoadingConfiguration("Sletter præparat data...");
                await _appLocalDataStorageService.DeleteAllDrugsAsync();
                App.LoadingConfiguration.CurrentStep += 1000;
                UpdateLoadingConfiguration("Parser præparat data...");
                var drugs = await _appAllDrugsXmlParserService.ParseAllDrugsXmlAsync(allDrugsXml);
                App.LoadingConfiguration.CurrentStep += 1000;
                UpdateLoadingConfiguration("Gemmer præparat data...");
                await _appLocalDataStorageService.InsertAllDrugsAsync(drugs);
            }

            App.LoadingConfiguration.CurrentStep += 1000;
            UpdateLoadingConfiguration("Færdig...");
        }
        finally
        {
            // With no catch, the stored update info is left as it was when a step fails.
            App.LoadingConfiguration.IsLoading = false;
            App.DataLoadInProgress = false;
        }
    }
}
