using System.IO.Compression;
using System.Net.Http;
using System.Xml;
using Microsoft.Extensions.Configuration;
using Taltatia.RemoteAccess.App.Utils;

namespace Taltatia.RemoteAccess.App.Services;

/// <summary>
/// The version folders under the content root (Versions\0001, Versions\0002, ...; the Loader starts
/// the newest) and the versions offered by the update source: UpdateUrl in appsettings.json, with a
/// folder per branch holding versions.xml (a Versions element listing each zip file name in a
/// Version element) and the zips.
/// </summary>
internal class VersionService : IVersionService
{
    private readonly IHostEnvironment environment;
    private readonly IConfiguration configuration;
    private readonly ILogger log;

    public VersionService(IHostEnvironment environment, IConfiguration configuration, ILogger log)
    {
        this.environment = environment;
        this.configuration = configuration;
        this.log = log;
    }

    /// <summary>
    /// The folder the Loader loaded this assembly from, relative to the Versions folder under the
    /// content root: its name ("0003") when started by the Loader, a relative path to the build
    /// output when started with --dev.
    /// </summary>
    public static string GetCurrentVersionFolderName(IHostEnvironment environment)
    {
        return Path.GetRelativePath(Path.Combine(environment.ContentRootPath, "Versions"), AssemblyFolder());
    }

    private static string AssemblyFolder()
    {
        return Path.GetDirectoryName(typeof(VersionService).Assembly.Location)!;
    }

    public string GetCurrentVersionFolderPath()
    {
        return AssemblyFolder();
    }

    public string GetCurrentVersionFolderName()
    {
        return Path.GetFileName(AssemblyFolder());
    }

    /// <summary>
    /// One past the highest numbered folder, zero-padded to four digits so the Loader's ordinal sort
    /// finds it newest: "0003" is followed by "0004".
    /// </summary>
    public string GetNewVersionFolderName()
    {
        var versionsFolder = Path.Combine(environment.ContentRootPath, configuration.GetValue<string>("VersionsFolderPath")!);
        int highest = Directory.Exists(versionsFolder)
            ? Directory.GetDirectories(versionsFolder).Select(d => Path.GetFileName(d).PBToInt()).DefaultIfEmpty(0).Max()
            : 0;

        return (highest + 1).ToString("D4");
    }

    public string GetNewVersionFolderPath()
    {
        return Path.Combine(environment.ContentRootPath, configuration.GetValue<string>("VersionsFolderPath")!, GetNewVersionFolderName());
    }

    public async Task<bool> TryDownload(KraVersion version, string destinationPath)
    {
        try
        {
            using var client = new HttpClient();
            var bytes = await client.GetByteArrayAsync(BranchUrl(version.Branch) + version.Filename);
            await File.WriteAllBytesAsync(destinationPath, bytes);
            return true;
        }
        catch (Exception ex) when (ex is not TaskCanceledException)
        {
            log.Error(ex, "Failed to download version {Filename}", version.Filename);
            return false;
        }
    }

    /// <summary>
    /// Null when the update source can't be read or lists nothing for the branch.
    /// </summary>
    public async Task<KraVersion> TryGetNewest(DeploymentBranch branch)
    {
        try
        {
            using var client = new HttpClient();
            var xml = new XmlDocument();
            xml.LoadXml(await client.GetStringAsync(BranchUrl(branch) + "versions.xml"));

            return xml.SelectNodes("/Versions/Version")!
                .Cast<XmlNode>()
                .Select(n => KraVersion.Parse(n.InnerText.Trim(), branch))
                .Max();
        }
        catch (Exception ex) when (ex is not TaskCanceledException)
        {
            log.Error(ex, "Failed to read the versions of branch {Branch}", branch);
            return null;
        }
    }

    public bool ExtractZip(string zipPath)
    {
        try
        {
            ZipFile.ExtractToDirectory(zipPath, GetNewVersionFolderPath());
            return true;
        }
        catch (Exception ex)
        {
            log.Error(ex, "Failed to extract {ZipPath}", zipPath);
            return false;
        }
    }

    private string BranchUrl(DeploymentBranch branch)
    {
        return configuration.GetValue<string>("UpdateUrl")!.TrimEnd('/') + "/" + DeploymentBranchExtensions.ToString(branch) + "/";
    }
}
