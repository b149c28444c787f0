using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Brings a connection item forward: selects its tab, or focuses its pop-out window.
/// </summary>
internal class cmdConnectionItemSelect : cmdBase
{
    private readonly Func<IConnectionNavigationService> connectionNavigationServiceFactory;

    public cmdConnectionItemSelect(Func<IConnectionNavigationService> connectionNavigationServiceFactory)
    {
        this.connectionNavigationServiceFactory = connectionNavigationServiceFactory;
    }

    public override void Execute(object? parameter)
    {
        if (parameter is not vmConnectionItem connectionItem)
        {
            throw new ArgumentException($"{nameof(cmdConnectionItemSelect)} requires CommandParameter of type {nameof(vmConnectionItem)}", nameof(parameter));
        }

        connectionNavigationServiceFactory().Focus(connectionItem);
    }
}
