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

    public override Task ExecuteAsync(object? parameter)
    {
        if (parameter is not vmConnectionItem connectionItem)
        {
            throw new ArgumentException($"{nameof(cmdConnectionItemPopout)} requires CommandParameter of type {nameof(vmConnectionItem)}", nameof(parameter));
        }

        return connectionNavigationServiceFactory().Popout(connectionItem);
    }
}
