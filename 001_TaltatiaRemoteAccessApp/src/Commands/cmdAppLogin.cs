using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Logs in, offers an available update, loads the firm list and shows the home view.
/// </summary>
internal class cmdAppLogin : cmdBaseAsync
{
    private readonly IClientService clientService;
    private readonly IFirmService firmService;
    private readonly IUpdateService updateService;
    private readonly IMessageService messageService;
    private readonly ApplicationInfoStore applicationInfoStore;
    private readonly NavigationService<vmHome> navigationService;
    private readonly ILogger log;

    public cmdAppLogin(IClientService clientService, IFirmService firmService, IUpdateService updateService, IMessageService messageService,
                       ApplicationInfoStore applicationInfoStore, NavigationService<vmHome> navigationService, ILogger log)
    {
        this.clientService = clientService;
        this.firmService = firmService;
        this.updateService = updateService;
        this.messageService = messageService;
        this.applicationInfoStore = applicationInfoStore;
        this.navigationService = navigationService;
        this.log = log;
    }

    public override async Task ExecuteAsync(object? parameter)
    {
        if (parameter is not vmLogin login)
        {
            throw new ArgumentException($"{nameof(cmdAppLogin)} requires CommandParameter of type {nameof(vmLogin)}", nameof(parameter));
        }

        login.StatusInfo = Localization.status_loggingIn;
        try
        {
            if (!await clientService.TryLogIn(login))
            {
                return;
            }

            if (applicationInfoStore.CanBeUpdated && await messageService.OpenAsync(Localization.dialog_app_update, MessageType.CONFIRM))
            {
                login.StatusInfo = Localization.status_updating;
                // A successful update restarts the application through the Loader; a failed one
                // has told the user why, and the login goes on with this version.
                if (await updateService.TryUpdate())
                {
                    return;
                }
            }

            login.StatusInfo = Localization.status_loading;
            await firmService.LoadFirms();
            navigationService.Navigate();
        }
        catch (Exception ex) when (ex is not TaskCanceledException)
        {
            log.Error(ex, "Failed to load firms after login");
            await messageService.OpenAsync(Localization.error_firms, MessageType.ERROR, ex);
        }
        finally
        {
            login.StatusInfo = "";
        }
    }
}
