using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Docks a pop-out window's connection item back into the tabs.
/// </summary>
internal class cmdConnectionItemPopin : cmdBase
{
    private readonly Func<IConnectionNavigationService> connectionNavigationServiceFactory;

    public cmdConnectionItemPopin(Func<IConnectionNavigationService> connectionNavigationServiceFactory)
    {
        this.connectionNavigationServiceFactory = connectionNavigationServiceFactory;
    }

    public override void Execute(object? parameter)
    {
        if (parameter is not vmWindow<vmConnectionItem> window)
        {
            throw new ArgumentException($"{nameof(cmdConnectionItemPopin)} requires CommandParameter of type {nameof(vmWindow<vmConnectionItem>)}", nameof(parameter));
        }

        connectionNavigationServiceFactory().Popin(window);
    }
}
