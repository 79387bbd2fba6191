/*
 * Internal contract for reading a packaged asset, extracting a file from a packaged zip, and
 * saving text.
 */
namespace dormelia.Domain.Interfaces;

interface IAppLocalFileStorageService
{
       Task<string> LoadMauiPackageAsset(string fileName);
       string LoadZippedFileDataFromPackage(string zipfilename, string unzippedfilename);
       void SaveFile(string filename, string text);
}
