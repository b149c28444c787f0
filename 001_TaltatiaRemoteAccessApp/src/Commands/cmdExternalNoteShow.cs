using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Services.Dialogs.Factories;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Shows a connection's whole external note, which the connections list shortens.
/// </summary>
internal class cmdExternalNoteShow : cmdBase
{
    private readonly IDisplayService displayService;
    private readonly MessageFactory messageFactory;

    public cmdExternalNoteShow(IDisplayService displayService, MessageFactory messageFactory)
    {
        this.displayService = displayService;
        this.messageFactory = messageFactory;
    }

    public override void Execute(object? parameter)
    {
        if (parameter is not vmFirmConnection firmConnection)
        {
            throw new ArgumentException($"{nameof(cmdExternalNoteShow)} requires CommandParameter of type {nameof(vmFirmConnection)}", nameof(parameter));
        }

        _ = displayService.OpenWindowAsync(messageFactory.Create(firmConnection.ExternalNotice, (string)null), $"{firmConnection.Name} - {Localization.externalNote}");
    }
}
