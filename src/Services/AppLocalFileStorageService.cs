/*
 * Small helpers over the MAUI file system that read text from files shipped in the app package,
 * either plain or inside a zip archive, and write text into the app data directory.
 */
using dormelia.Domain.Interfaces;
using System.IO;
using System.IO.Compression;

namespace dormelia.Services;

internal class AppLocalFileStorageService : IAppLocalFileStorageService
{
    public AppLocalFileStorageService()
    {
    }

    public static string GetLocalAppDataDirectoryFilePath(string filename)
    {
        return Path.Combine(Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory, filename);
    }

    public string LoadZippedFileDataFromPackage(string zipfilename, string unzippedfilename)
    {
        var result = string.Empty;
        // Blocks on the async open through .Result. Only the first archive entry is read, and an
        // archive with no entries throws ArgumentOutOfRangeException.
        using (var stream = Microsoft.Maui.Storage.FileSystem.Current.OpenAppPackageFileAsync(zipfilename).Result)
        {
            ZipArchive archive = new ZipArchive(stream);
            using (var sr = new StreamReader(archive.Entries[0].Open()))
            {
                result = sr.ReadToEnd();
            }
        }

        return result;
    }

    public void SaveFile(string filename, string text)
    {
        var filePath = GetLocalAppDataDirectoryFilePath(filename);
        // WriteAllText creates the file or overwrites it.
        File.WriteAllText(filePath, text);
    }

    public async Task<string> LoadMauiPackageAsset(string fileName)
    {
        string result = string.Empty;
        using (var stream = await Microsoft.Maui.Storage.FileSystem.Current.OpenAppPackageFileAsync(fileName))
        using (var sr = new StreamReader(stream))
        {
            result = sr.ReadToEnd();
        }

        return result;
    }
}
