using System.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Utils;

namespace Taltatia.RemoteAccess.App.Services;

/// <summary>
/// Finds whether the configured branch offers a version newer than this one, and updates to it:
/// the zip is downloaded into the update folder, extracted into a new version folder, and the
/// application restarts through the Loader, which then starts the new folder.
/// </summary>
internal class UpdateService : IUpdateService
{
    private readonly IVersionService versionService;
    private readonly ApplicationInfoStore applicationInfoStore;
    private readonly IOptions<KraSecretOptions> secretOptions;
    private readonly IMessageService messageService;
    private readonly IHostEnvironment environment;
    private readonly IConfiguration configuration;
    private readonly IHostApplicationLifetime hostApplicationLifetime;
    private readonly ILogger log;

    public UpdateService(IVersionService versionService, ApplicationInfoStore applicationInfoStore, IOptions<KraSecretOptions> secretOptions,
                         IMessageService messageService, IHostEnvironment environment, IConfiguration configuration,
                         IHostApplicationLifetime hostApplicationLifetime, ILogger log)
    {
        this.versionService = versionService;
        this.applicationInfoStore = applicationInfoStore;
        this.secretOptions = secretOptions;
        this.messageService = messageService;
        this.environment = environment;
        this.configuration = configuration;
        this.hostApplicationLifetime = hostApplicationLifetime;
        this.log = log;
    }

    /// <summary>
    /// DownloadPath keeps the file name of the newest version, which TryUpdate downloads.
    /// </summary>
    public async Task LoadUpdateInfo()
    {
        var newest = await versionService.TryGetNewest(secretOptions.Value.Branch);
        applicationInfoStore.CanBeUpdated = newest != null
            && Version.TryParse(applicationInfoStore.ApplicationVersion, out var current)
            && newest.Version > current;
        applicationInfoStore.DownloadPath = newest?.Filename ?? "";
    }

    public async Task<bool> TryUpdate()
    {
        if (string.IsNullOrEmpty(applicationInfoStore.DownloadPath))
        {
            return false;
        }

        var newest = KraVersion.Parse(applicationInfoStore.DownloadPath, secretOptions.Value.Branch);
        var updateFolder = Path.Combine(environment.ContentRootPath, configuration.GetValue<string>("UpdateFolderPath")!);
        Directory.CreateDirectory(updateFolder);
        var zipPath = Path.Combine(updateFolder, newest.Filename);

        if (!await versionService.TryDownload(newest, zipPath))
        {
            await messageService.OpenAsync(Localization.error_update_download, MessageType.ERROR);
            return false;
        }

        if (!versionService.ExtractZip(zipPath))
        {
            await messageService.OpenAsync(Localization.error_update_extract, MessageType.ERROR);
            return false;
        }

        try
        {
            Process.Start(configuration.GetValue<string>("LoaderPath")!, "#UPDATERESTART;");
        }
        catch (Exception ex)
        {
            log.Error(ex, "Failed to restart through the Loader");
            await messageService.OpenAsync(Localization.error_update_failed, MessageType.ERROR, ex);
            return false;
        }

        hostApplicationLifetime.StopApplication();
        return true;
    }
}
