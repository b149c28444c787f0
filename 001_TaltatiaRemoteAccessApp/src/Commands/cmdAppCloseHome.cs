using Taltatia.RemoteAccess.App.Services;

namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Closes the application from the home view: active connections are disconnected first, and a
/// deliberate close (parameter true) asks the user before that; the host stops unless the user
/// chooses to stay.
/// </summary>
internal class cmdAppCloseHome : cmdBaseAsync
{
    private readonly IConnectionService connectionService;
    private readonly IHostApplicationLifetime hostApplicationLifetime;

    public cmdAppCloseHome(IConnectionService connectionService, IHostApplicationLifetime hostApplicationLifetime)
    {
        this.connectionService = connectionService;
        this.hostApplicationLifetime = hostApplicationLifetime;
    }

    public override async Task ExecuteAsync(object? parameter)
    {
        if (await connectionService.DisconnectAllActive(parameter is true))
        {
            hostApplicationLifetime.StopApplication();
        }
    }
}
