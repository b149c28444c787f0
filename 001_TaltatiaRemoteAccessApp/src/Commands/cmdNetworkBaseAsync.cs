using Taltatia.RemoteAccess.App.Services;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// A command that needs the network: disabled while NetworkService reports it unavailable, and
/// re-queried whenever that changes.
/// </summary>
internal abstract class cmdNetworkBaseAsync : cmdBaseAsync
{
    protected cmdNetworkBaseAsync()
    {
        NetworkService.NetworkAvailabilityChanged += RaiseCanExecuteChanged;
    }

    public override bool CanExecute(object? parameter)
    {
        return NetworkService.IsNetworkAvailable && base.CanExecute(parameter);
    }
}
