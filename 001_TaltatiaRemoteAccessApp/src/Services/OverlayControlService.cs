/*
 * Relays each refresh request to all current Refresh subscribers.
 */
namespace Taltatia.RemoteAccess.App.Services;

internal class OverlayControlService : IOverlayControlService
{
    public event Action? Refresh;

    public void RequestRefresh()
    {
        Refresh?.Invoke();
    }
}
