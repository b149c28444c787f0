using System.Net;
using ISTaltatia.Loader.CommunicationCore.LoaderCore;
using SuperVisionServer;
using Taltatia.RemoteAccess.App;
using Taltatia.RemoteAccess.App.Communication;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;
using Xunit;

namespace Taltatia.RemoteAccess.Tests;

/// <summary>
/// The jobs that talk to the supervision server, through the App's connection, SVDataService and
/// FirmService, against the stand-in server.
/// </summary>
public class ServerLinkTests
{
    [Fact]
    public void LoginIsCheckedByThePassword()
    {
        using var app = new AppServices();
        var connection = new TaltatiaSuperVisionConnection(new List<ServerAddress> { new() { Host = "127.0.0.1", Port = app.Server.Port } });
        KswUserRequest Request(string password) => new() { id_kswxxx = "KSWTEST", reg_cislo = -1, poradi_vyd = -1, id_poradi = -1, uziv_heslo = password };

        var valid = connection.TestKswSid(Request("test"));
        var invalid = connection.TestKswSid(Request("nope"));

        Assert.True(valid!.platnost);
        Assert.Equal("KSWTEST", valid.id_kswxxx);
        Assert.False(invalid!.platnost);
        Assert.False(string.IsNullOrEmpty(invalid.zprava));
    }

    [Fact]
    public void ConnectionCheckThatFindsItsServerGoneMovesToOneThatAnswers()
    {
        using var app = new AppServices();
        using var second = new StandInServer(Path.Combine(app.ContentRoot, "supervision-data.json"));
        second.Start(IPAddress.Loopback, 0);
        var connection = new TaltatiaSuperVisionConnection(new List<ServerAddress> { new() { Host = "127.0.0.1", Port = app.Server.Port }, new() { Host = "127.0.0.1", Port = second.Port } });
        Assert.True(connection.CheckConnectionDone());
        Assert.Equal(app.Server.Port, connection.ServerAddress.Port);

        // The failed check starts the corrector, which takes the server that answers.
        app.Server.Stop();
        Assert.False(connection.CheckConnectionDone());
        Assert.True(SpinWait.SpinUntil(() => connection.ServerAddress.Port == second.Port, TimeSpan.FromSeconds(30)));
    }

    [Fact]
    public async Task FirmListDetailAndConnectionsAreLoaded()
    {
        using var app = new AppServices();
        var firm = await app.LoadFirm("Alfa Test Works");
        var firmService = app.Get<IFirmService>();

        // The firm the user has no privileges for is not listed.
        Assert.Equal(new[] { "Alfa Test Works", "Beta Sample Trading" }, app.Get<FirmStore>().Firms.Select(f => f.Name));

        await firmService.LoadFirmDetail(firm);
        await firmService.LoadConnections(firm);

        Assert.False(string.IsNullOrEmpty(firm.NDA));
        Assert.Equal(LoadingStatus.Loaded, firm.NoticeLoadingStatus);
        var rdp = firm.Connections.Connections.Single(c => c.ConnectionType == ConnectionType.RDP);
        Assert.Equal(firm, rdp.Firm);
        Assert.Equal(3, firm.Connections.Connections.Count);
    }

    [Fact]
    public async Task ConnectionAddedUpdatedAndDeletedShowsInTheNextList()
    {
        using var app = new AppServices();
        var firm = await app.LoadFirm("Beta Sample Trading");
        var firmService = app.Get<IFirmService>();
        var factory = app.Get<FirmConnectionFactory>();

        var created = factory.CreateEmptyEdit(firm);
        created.Name.Value = "Instructions";
        created.ConnectionType.Value = ConnectionType.TXT;
        created.Text.Value = "Call first";
        await firmService.AddConnection(firm, created);
        var added = firm.Connections.Connections.Single(c => c.Name == "Instructions");

        await firmService.LoadConnectionDetail(firm, added, Status.ConnectionChange, "");
        Assert.Equal("Call first", added.Text);
        var edit = factory.CreateEdit(added);
        edit.Name.Value = "Instructions v2";
        await firmService.UpdateConnection(firm, edit);
        Assert.Contains(firm.Connections.Connections, c => c.Id == added.Id && c.Name == "Instructions v2");

        await firmService.DeleteConnection(firm, firm.Connections.Connections.Single(c => c.Id == added.Id));
        Assert.DoesNotContain(firm.Connections.Connections, c => c.Id == added.Id);

        // The server's error reply about the deleted connection reaches the caller.
        var error = await Assert.ThrowsAnyAsync<Exception>(() => firmService.LoadConnectionDetail(firm, added, Status.Test, ""));
        Assert.Contains("Unknown connection", error.Message);
    }

    [Fact]
    public async Task LoginAndLogoutAreRecordedInTheHistory()
    {
        using var app = new AppServices();
        var firm = await app.LoadFirm("Beta Sample Trading");
        var firmService = app.Get<IFirmService>();
        await firmService.LoadConnections(firm);
        var connection = firm.Connections.Connections.First();
        connection.ConnectionId = Guid.NewGuid().ToString();

        await firmService.LoadConnectionDetail(firm, connection, Status.LoginOK, "42");
        await firmService.LoadLoggedUsers(firm);
        var open = firm.LoggedUsers.LoggedUsers.First();
        Assert.Equal("LoginOK", open.Status);
        Assert.Equal("KSWTEST", open.Username);

        await firmService.LoadConnectionDetail(firm, connection, Status.Logout, "42");
        await firmService.LoadLoggedUsers(firm);
        var closed = firm.LoggedUsers.LoggedUsers.First();
        Assert.Equal("Logout", closed.Status);
        Assert.True(closed.LoggedUntil >= closed.LoggedFrom);
    }

    [Fact]
    public async Task FirmIsFoundByAliteoIdOrIdtaAndAMissingOneIsReported()
    {
        using var app = new AppServices();
        var firmService = app.Get<IFirmService>();

        Assert.Equal(("1002", "7002"), await firmService.GetFirmById("7002", null));
        Assert.Equal(("1001", "7001"), await firmService.GetFirmById(null, "5001"));
        var missing = await Assert.ThrowsAsync<Exception>(() => firmService.GetFirmById("9999", null));
        Assert.Contains("9999", missing.Message);
    }
}
