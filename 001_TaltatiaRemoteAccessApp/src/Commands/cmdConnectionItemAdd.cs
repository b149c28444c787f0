using Taltatia.RemoteAccess.App.Services;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Opens a new tab with an empty filter.
/// </summary>
internal class cmdConnectionItemAdd : cmdBaseAsync
{
    private readonly Func<IConnectionNavigationService> connectionNavigationServiceFactory;

    public cmdConnectionItemAdd(Func<IConnectionNavigationService> connectionNavigationServiceFactory)
    {
        this.connectionNavigationServiceFactory = connectionNavigationServiceFactory;
    }

    public override async Task ExecuteAsync(object? parameter)
    {
        await connectionNavigationServiceFactory().OpenConnectionItem(true);
    }
}
