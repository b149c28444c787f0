using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Closes a tab or a pop-out window (it is the pop-out's cancel command): an active connection is
/// disconnected after the user confirms, a disconnected tab is closed and a disconnected pop-out is
/// docked back.
/// </summary>
internal class cmdConnectionItemClose : cmdBaseAsync
{
    private readonly Func<IConnectionService> connectionServiceFactory;

    public cmdConnectionItemClose(Func<IConnectionService> connectionServiceFactory)
    {
        this.connectionServiceFactory = connectionServiceFactory;
    }

    public override Task ExecuteAsync(object? parameter)
    {
        return parameter switch
        {
            vmConnectionItem connectionItem => connectionServiceFactory().Disconnect(connectionItem, true),
            vmWindow<vmConnectionItem> window => connectionServiceFactory().Disconnect(window, true),
            _ => throw new ArgumentException($"{nameof(cmdConnectionItemClose)} requires CommandParameter of type {nameof(vmConnectionItem)} or {nameof(vmWindow<vmConnectionItem>)}", nameof(parameter))
        };
    }
}
