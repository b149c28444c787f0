/*
 * Turns a FirmListingModel into a vmFirm and supplies it with the firm connection factory, the
 * firm and message services, five firm commands and the logger. The services and commands are
 * pulled from the service provider on the first Create call, not in the constructor, and then kept
 * in fields, so every vmFirm from one factory shares the same instances. The firm connection
 * factory and the logger come from constructor injection instead.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using System;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class FirmFactory
{
    private readonly IServiceProvider serviceProvider;
    private readonly FirmConnectionFactory firmConnectionFactory;
    private readonly ILogger log;

    private IFirmService? firmService;
    private IMessageService? messageService;

    private cmdFirmRefreshHistory? cmdFirmRefreshHistory;
    private cmdFirmShowHistory? cmdFirmShowHistory;
    private cmdFirmConnectionCreate? cmdFirmConnectionCreate;
    private cmdFirmConnectionEdit? cmdFirmConnectionEdit;
    private cmdFirmConnectionDelete? cmdFirmConnectionDelete;

    public FirmFactory(IServiceProvider serviceProvider, FirmConnectionFactory firmConnectionFactory, ILogger log)
    {
        this.serviceProvider = serviceProvider;
        this.firmConnectionFactory = firmConnectionFactory;
        this.log = log;
    }

    public vmFirm Create(FirmListingModel firmListingModel)
    {
        // Each null check resolves its dependency only once. If GetRequiredService throws for a
        // missing registration, the fields resolved before it stay cached and the remaining ones
        // are retried on the next call.
        if (firmService == null)
        {
            firmService = serviceProvider.GetRequiredService<IFirmService>();
        }
        if (messageService == null)
        {
            messageService = serviceProvider.GetRequiredService<IMessageService>();
        }
        if (cmdFirmRefreshHistory == null)
        {
            cmdFirmRefreshHistory = serviceProvider.GetRequiredService<cmdFirmRefreshHistory>();
        }
        if (cmdFirmShowHistory == null)
        {
            cmdFirmShowHistory = serviceProvider.GetRequiredService<cmdFirmShowHistory>();
        }
        if (cmdFirmConnectionCreate == null)
        {
            cmdFirmConnectionCreate = serviceProvider.GetRequiredService<cmdFirmConnectionCreate>();
        }
        if (cmdFirmConnectionEdit == null)
        {
            cmdFirmConnectionEdit = serviceProvider.GetRequiredService<cmdFirmConnectionEdit>();
        }
        if (cmdFirmConnectionDelete == null)
        {
            cmdFirmConnectionDelete = serviceProvider.GetRequiredService<cmdFirmConnectionDelete>();
        }

        // Every firm receives the same firmConnectionFactory instance, so connections built for
        // any firm share that factory's cached commands.
        return new vmFirm(firmListingModel, firmConnectionFactory, firmService, messageService, cmdFirmRefreshHistory, cmdFirmShowHistory, cmdFirmConnectionCreate, cmdFirmConnectionEdit, cmdFirmConnectionDelete, log);
    }
}
