using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Stores;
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
    public async Task EditWhoseWaitForTheInternetIsCancelledEnds()
    {
        using var app = new AppServices(new() { ["NetworkCheckAddress"] = "nonexistent.invalid" });
        var firm = await app.LoadFirm("Beta Sample Trading");
        await app.Get<IFirmService>().LoadConnections(firm);
        await app.Get<IConnectionNavigationService>().OpenConnectionItem(true);
        var connection = firm.Connections.Connections.First();
        var command = app.Get<cmdFirmConnectionEdit>();
        var done = new TaskCompletionSource();
        command.IsExecutingChanged += () => { if (!command.IsExecuting) done.TrySetResult(); };

        // The server link fails, and the user cancels the wait for the internet.
        app.Server.Stop();
        command.Execute(connection);
        Assert.True(SpinWait.SpinUntil(() => !NetworkService.IsNetworkAvailable, TimeSpan.FromSeconds(30)));
        app.Get<NotificationStore>().Notifications.Single().ActionCommand.Execute(null);
        await done.Task.WaitAsync(TimeSpan.FromSeconds(20));

        Assert.False(connection.IsEditing);
        Assert.True(command.CanExecute(connection));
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
