using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Moves a tab into a pop-out window of its own.
/// </summary>
internal class cmdConnectionItemPopout : cmdBaseAsync
{
    private readonly Func<IConnectionNavigationService> connectionNavigationServiceFactory;

    public cmdConnectionItemPopout(Func<IConnectionNavigationService> connectionNavigationServiceFactory)
    {
        this.connectionNavigationServiceFactory = connectionNavigationServiceFactory;
    }

    /// <summary>
    /// Only a tab holding a connection that hasn't ended is popped out: a pop-out whose connection
    /// ends is docked back.
    /// </summary>
    public override bool CanExecute(object? parameter)
    {
        return parameter is vmConnectionItem { Connection.ConnectionStatus: not ConnectionStatus.Disconnected }
            && base.CanExecute(parameter);
    }

    public override Task ExecuteAsync(object? parameter)
    {
        if (parameter is not vmConnectionItem connectionItem)
        {
            throw new ArgumentException($"{nameof(cmdConnectionItemPopout)} requires CommandParameter of type {nameof(vmConnectionItem)}", nameof(parameter));
        }

        return connectionNavigationServiceFactory().Popout(connectionItem);
    }
}
