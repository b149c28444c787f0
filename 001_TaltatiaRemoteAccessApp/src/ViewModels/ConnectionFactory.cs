/*
 * Builds the view models for the four connection kinds (HTML, RDP, internal executable and
 * external executable) that sit inside a connection item. Each Create method takes the item and
 * the firm connection it should open, constructs the matching view model with only the services
 * that kind needs, and fills its AssistanceNumber and ConnectionItem. The services come in once
 * through the constructor and are shared by every connection this factory builds; the factory
 * keeps no other state.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Utils.Options;
using Microsoft.Extensions.Options;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class ConnectionFactory
{
    private readonly cmdFocusExternal cmdFocusExternal;
    private readonly INotificationService notificationService;
    private readonly IWindowFocusService windowFocusService;
    private readonly IWritableOptions<KraOptions> options;
    private readonly IOptions<KraSecretOptions> secretOptions;

    public ConnectionFactory(cmdFocusExternal cmdFocusExternal, INotificationService notificationService,
                             IWindowFocusService windowFocusService, IWritableOptions<KraOptions> options,
                             IOptions<KraSecretOptions> secretOptions)
    {
        this.cmdFocusExternal = cmdFocusExternal;
        this.notificationService = notificationService;
        this.windowFocusService = windowFocusService;
        this.options = options;
        this.secretOptions = secretOptions;
    }

    public vmHtmlConnection CreateHtmlConnection(vmConnectionItem connectionItem, vmFirmConnection firmConnection)
    {
        // The filter's assistance number may be null, and it becomes an empty string because
        // AssistanceNumber is a required string. ConnectionItem links the new connection back to
        // the item that hosts it. The other three methods fill both properties the same way.
        return new vmHtmlConnection(firmConnection, secretOptions)
        {
            AssistanceNumber = connectionItem.Filter.AssistanceNumber.Value ?? "",
            ConnectionItem = connectionItem
        };
    }

    public vmRdpConnection CreateRdpConnection(vmConnectionItem connectionItem, vmFirmConnection firmConnection)
    {
        return new vmRdpConnection(firmConnection, notificationService, options)
        {
            AssistanceNumber = connectionItem.Filter.AssistanceNumber.Value ?? "",
            ConnectionItem = connectionItem
        };
    }

    public vmExeInternalConnection CreateExeInternalConnection(vmConnectionItem connectionItem, vmFirmConnection firmConnection)
    {
        return new vmExeInternalConnection(firmConnection, windowFocusService)
        {
            AssistanceNumber = connectionItem.Filter.AssistanceNumber.Value ?? "",
            ConnectionItem = connectionItem
        };
    }

    public vmExeExternalConnection CreateExeExternalConnection(vmConnectionItem connectionItem, vmFirmConnection firmConnection)
    {
        return new vmExeExternalConnection(firmConnection, cmdFocusExternal)
        {
            AssistanceNumber = connectionItem.Filter.AssistanceNumber.Value ?? "",
            ConnectionItem = connectionItem
        };
    }
}
