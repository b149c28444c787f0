using Taltatia.RemoteAccess.App.Utils;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services;

/// <summary>
/// Paths of the current and the new version folder are kept apart, so an update is written beside
/// the running version.
/// </summary>
internal interface IVersionService
{
    /// <summary>
    /// Get full path of a current version folder
    /// </summary>
    string GetCurrentVersionFolderPath();

    /// <summary>
    /// Get (last part of) name of a current version folder
    /// </summary>
    string GetCurrentVersionFolderName();

    /// <summary>
    /// Get (last part of) name of a new version folder
    /// </summary>
    string GetNewVersionFolderName();

    /// <summary>
    /// Get full path of a new version folder
    /// </summary>
    string GetNewVersionFolderPath();

    /// <summary>
    /// Downloads provided version to the destination path
    /// </summary>
    /// <param name="version">KRA version to download</param>
    /// <param name="destinationPath">Path to download the version to</param>
    /// <returns>TRUE if successfully downloaded, otherwise FALSE</returns>
    Task<bool> TryDownload(KraVersion version, string destinationPath);

    /// <summary>
    /// Returns the latest version for provided branch.
    /// Versions available for download are in the versions.xml file.
    /// </summary>
    /// <param name="branch">Branch to get latest version for.</param>
    /// <returns>Latest KRA version deployment.</returns>
    Task<KraVersion> TryGetNewest(DeploymentBranch branch);

    /// <summary>
    /// Returns false when extraction fails, instead of throwing.
    /// </summary>
    bool ExtractZip(string zipPath);
}
