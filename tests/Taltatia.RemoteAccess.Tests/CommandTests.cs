using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Services;
using Xunit;

namespace Taltatia.RemoteAccess.Tests;

/// <summary>
/// The command bases, through a network-bound firm command against the stand-in server.
/// </summary>
public class CommandTests
{
    [Fact]
    public async Task AsyncCommandReportsIsExecutingWhileItRuns()
    {
        using var app = new AppServices();
        var firm = await app.LoadFirm("Alfa Test Works");
        var command = app.Get<cmdFirmRefreshHistory>();
        var done = new TaskCompletionSource();
        command.IsExecutingChanged += () => { if (!command.IsExecuting) done.TrySetResult(); };

        command.Execute(firm);

        Assert.True(command.IsExecuting);
        Assert.False(command.CanExecute(firm));
        await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.True(command.CanExecute(firm));
        Assert.NotNull(firm.LoggedUsers.LoggedUsers);
    }

    [Fact]
    public async Task NetworkCommandCantExecuteWhileTheNetworkIsDown()
    {
        using var app = new AppServices();
        var firm = await app.LoadFirm("Alfa Test Works");
        var command = app.Get<cmdFirmRefreshHistory>();
        int changes = 0;
        command.CanExecuteChanged += (sender, e) => changes++;
        try
        {
            NetworkService.IsNetworkAvailable = false;
            Assert.False(command.CanExecute(firm));
            Assert.Equal(1, changes);
        }
        finally
        {
            NetworkService.IsNetworkAvailable = true;
        }

        Assert.True(command.CanExecute(firm));
    }
}
