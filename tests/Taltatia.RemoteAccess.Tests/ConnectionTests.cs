using System.Net;
using System.Net.Sockets;
using Taltatia.RemoteAccess.App;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;
using Xunit;

namespace Taltatia.RemoteAccess.Tests;

/// <summary>
/// Connecting from a tab, and the tabs themselves, through ConnectionService and
/// ConnectionNavigationService against the stand-in server.
/// </summary>
public class ConnectionTests
{
    private static async Task<(vmFirm Firm, vmConnectionItem Item)> Tab(AppServices app, string firmName)
    {
        var firm = await app.LoadFirm(firmName);
        await app.Get<IFirmService>().LoadFirmDetail(firm);
        await app.Get<IFirmService>().LoadConnections(firm);
        var item = await app.Get<IConnectionNavigationService>().OpenConnectionItem(true);
        item.Filter.SelectedFirm = firm;
        item.Filter.AssistanceNumber.Value = "42";
        return (firm, item);
    }

    private static async Task<string[]> History(AppServices app, vmFirm firm)
    {
        await app.Get<IFirmService>().LoadLoggedUsers(firm);
        return firm.LoggedUsers.LoggedUsers.Select(u => u.Status).ToArray();
    }

    [Fact]
    public async Task TextConnectionIsShownAfterTheAgreementAndRecorded()
    {
        using var app = new AppServices();
        var (firm, item) = await Tab(app, "Alfa Test Works");
        var text = firm.Connections.Connections.Single(c => c.ConnectionType == ConnectionType.TXT);

        await app.Get<IConnectionService>().StartConnection(item, text);

        // The firm's agreement is confirmed first, then the text is shown as the connection.
        Assert.Equal((firm.NDA, MessageType.CONFIRM), app.Dialogs.Messages[0]);
        Assert.Equal((text.Text, MessageType.INFO), app.Dialogs.Messages[^1]);
        Assert.Equal(ConnectionStatus.Disconnected, item.ConnectionStatus);
        Assert.Equal(new[] { "LoginOK", "Test" }, (await History(app, firm)).Take(2));
    }

    [Fact]
    public async Task RefusedHostIsRecordedAsLoginErrorAndTheTabStaysDisconnected()
    {
        using var app = new AppServices();
        var (firm, item) = await Tab(app, "Beta Sample Trading");
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        var edit = app.Get<FirmConnectionFactory>().CreateEmptyEdit(firm);
        edit.Name.Value = "Closed desktop";
        edit.ConnectionType.Value = ConnectionType.RDP;
        edit.IpAddress.Value = $"127.0.0.1:{port}";
        await app.Get<IFirmService>().AddConnection(firm, edit);
        var rdp = firm.Connections.Connections.Single(c => c.Name == "Closed desktop");
        await app.Get<IFirmService>().LoadConnectionDetail(firm, rdp, Status.ConnectionChange, "");

        await app.Get<IConnectionService>().StartConnection(item, rdp);

        Assert.Equal(MessageType.ERROR, app.Dialogs.Messages.Single().Type);
        Assert.Equal(ConnectionStatus.Disconnected, item.ConnectionStatus);
        Assert.Null(item.Connection);
        Assert.Equal(new[] { "LoginError", "Test" }, (await History(app, firm)).Take(2));
    }

    [Fact]
    public async Task TabsAreOpenedSelectedAndClosed()
    {
        using var app = new AppServices();
        var navigation = app.Get<IConnectionNavigationService>();
        var store = app.Get<ConnectionNavigationStore>();

        var first = await navigation.OpenConnectionItem(true);
        first.Filter.AssistanceNumber.Value = "42";
        // Without a new filter the tab opens on the selected tab's firm and assistance number.
        var second = await navigation.OpenConnectionItem(false);
        var third = await navigation.OpenConnectionItem(true);
        Assert.Same(first.Filter, second.Filter);
        Assert.NotSame(first.Filter, third.Filter);
        Assert.Equal(new[] { first, second, third }, store.ConnectionItems);
        Assert.Same(third, store.SelectedConnectionItem);

        navigation.Focus(first);
        Assert.Same(first, store.SelectedConnectionItem);

        // Closing the selected tab selects the last one left.
        await app.Get<IConnectionService>().Disconnect(first, true);
        Assert.Equal(new[] { second, third }, store.ConnectionItems);
        Assert.Same(third, store.SelectedConnectionItem);
    }

    private static async Task<(vmFirm Firm, vmConnectionItem Item, vmExeExternalConnection Program)> ProgramTab(AppServices app)
    {
        var (firm, item) = await Tab(app, "Beta Sample Trading");
        var program = firm.Connections.Connections.Single(c => c.ConnectionType == ConnectionType.EXE);
        // A program found on this machine's PATH; it is never started here.
        program.ExeParams = "sh";
        return (firm, item, app.Get<ConnectionFactory>().CreateExeExternalConnection(item, program));
    }

    [Fact]
    public async Task ConnectionThatEndsByItselfLeavesItsTabAndIsNotLoggedOutAgainOnExit()
    {
        using var app = new AppServices();
        var (firm, item, program) = await ProgramTab(app);
        item.Connection = program;
        program.ConnectionStatus = ConnectionStatus.Connected;

        // The program exits by itself: ExeExternal reports Disconnecting, then Disconnected.
        program.ConnectionStatus = ConnectionStatus.Disconnecting;
        program.ConnectionStatus = ConnectionStatus.Disconnected;

        Assert.Null(item.Connection);
        Assert.Equal(ConnectionStatus.Disconnected, item.ConnectionStatus);
        await app.Get<IConnectionService>().ExitDisconnect(item);
        Assert.DoesNotContain("Logout", await History(app, firm));
    }

    [Fact]
    public async Task OnlyATabWhoseConnectionRunsCanBePoppedOut()
    {
        using var app = new AppServices();
        var (_, item, program) = await ProgramTab(app);

        Assert.False(item.PopoutCommand.CanExecute(item));
        item.Connection = program;
        program.ConnectionStatus = ConnectionStatus.Connected;
        Assert.True(item.PopoutCommand.CanExecute(item));
    }
}
