namespace Taltatia.RemoteAccess.App.Commands;

/// <summary>
/// Closes the application from the login view: nothing is connected yet, so the host just stops.
/// </summary>
internal class cmdAppCloseLogin : cmdBaseAsync
{
    private readonly IHostApplicationLifetime hostApplicationLifetime;

    public cmdAppCloseLogin(IHostApplicationLifetime hostApplicationLifetime)
    {
        this.hostApplicationLifetime = hostApplicationLifetime;
    }

    public override Task ExecuteAsync(object? parameter)
    {
        hostApplicationLifetime.StopApplication();
        return Task.CompletedTask;
    }
}
