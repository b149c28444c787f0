using System.Net;
using ISTaltatia.Loader.CommunicationCore.LoaderCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SuperVisionServer;
using Taltatia.RemoteAccess.App;
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Communication;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Services.Dialogs.Factories;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Utils;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.Tests;

/// <summary>
/// The App's services registered as KraHostExtensions registers them, for the parts that run
/// without WPF, in a content root of their own, with the stand-in supervision server on a free
/// loopback port behind them (logged in as KSWTEST). What needs Windows or WPF at run time
/// (SVClientService, the dialog and pop-out services, the focus hook) is replaced by the small
/// classes at the end of this file.
/// </summary>
internal sealed class AppServices : IDisposable
{
    private readonly IHost host;

    public AppServices(Dictionary<string, string?>? settings = null)
    {
        ContentRoot = Directory.CreateTempSubdirectory("kra-tests").FullName;
        string dataFile = Path.Combine(ContentRoot, "supervision-data.json");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "supervision-data.json"), dataFile);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "config.json"), Path.Combine(ContentRoot, "config.json"));
        Server = new StandInServer(dataFile);
        Server.Start(IPAddress.Loopback, 0);

        var builder = Host.CreateEmptyApplicationBuilder(new HostApplicationBuilderSettings { ContentRootPath = ContentRoot });
        // Favourites come first here (the App adds them after config.json): a reload stops at the
        // first file whose listeners need WPF, and the favourites' must be read again.
        builder.Configuration.AddJsonFile(Path.Combine(ContentRoot, "favourites.json"), true, false);
        builder.Configuration.AddJsonFile(Path.Combine(ContentRoot, "config.json"), true, false);
        // The address pinged when the server link fails, as the shipped appsettings.json sets it.
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string?> { ["NetworkCheckAddress"] = "127.0.0.1" });
        builder.Configuration.AddInMemoryCollection(settings ?? new());
        IServiceCollection services = builder.Services;

        services.AddSingleton<Serilog.ILogger>(Serilog.Core.Logger.None);
        services.AddSingleton(new TaltatiaSuperVisionConnection(new List<ServerAddress> { new() { Host = "127.0.0.1", Port = Server.Port } }));
        services.AddSingleton<IClientService, ServerClientService>();
        services.AddSingleton<TestDialogs>();
        services.AddSingleton<IMessageService>(s => s.GetRequiredService<TestDialogs>());
        services.AddSingleton<IDisplayService>(s => s.GetRequiredService<TestDialogs>());
        services.AddSingleton<IEditService>(s => s.GetRequiredService<TestDialogs>());
        services.AddSingleton<IPopoutService>(s => s.GetRequiredService<TestDialogs>());
        services.AddSingleton<IWindowFocusService>(s => s.GetRequiredService<TestDialogs>());

        services.AddSingleton<NotificationStore>();
        services.AddSingleton<INotificationService, NotificationService>();
        services.AddSingleton<cmdNotificationClose>();
        services.AddSingleton<cmdNotificationCancel>();
        services.AddSingleton<NotificationFactory>();
        services.AddSingleton<MessageFactory>();
        services.AddSingleton<ConnectionNavigationStore>();
        services.AddSingleton<IConnectionNavigationService, ConnectionNavigationService>();
        services.AddSingleton<IOverlayControlService, OverlayControlService>();
        services.AddSingleton<Func<IConnectionNavigationService>>(s => () => s.GetRequiredService<IConnectionNavigationService>());
        services.AddSingleton<ConnectionItemFactory>();
        services.AddSingleton<cmdConnectionItemAdd>();
        services.AddSingleton<cmdConnectionItemClose>();
        services.AddSingleton<cmdConnectionItemRedraw>();
        services.AddSingleton<cmdConnectionItemPopout>();
        services.AddSingleton<cmdConnectionItemSelect>();
        services.AddSingleton<cmdFocusExternal>();
        services.AddSingleton<ConnectionStore>();
        services.AddSingleton<IConnectionService, ConnectionService>();
        services.AddSingleton<Func<IConnectionService>>(s => () => s.GetRequiredService<IConnectionService>());
        services.AddSingleton<ConnectionFactory>();
        services.AddSingleton<IFilterService, FilterService>();
        services.AddSingleton<INetworkService, NetworkService>();
        services.AddSingleton<Func<INetworkService>>(s => () => s.GetRequiredService<INetworkService>());
        services.AddSingleton<ApplicationInfoStore>(new ApplicationInfoStore { KSWID = "KSWTEST" });
        services.AddSingleton<IDataService, SVDataService>();
        services.AddSingleton<IVersionService, VersionService>();
        services.AddSingleton<IUpdateService, UpdateService>();
        services.AddSingleton<FirmStore>();
        services.AddSingleton<IFirmService, FirmService>();
        services.AddTransient<vmFilter>();
        services.AddSingleton<cmdFilterGetFirm>();
        services.AddSingleton<cmdFilterToggle>();
        services.AddSingleton<FirmFactory>();
        services.AddSingleton<cmdFirmRefreshHistory>();
        services.AddSingleton<cmdFirmShowHistory>();
        services.AddSingleton<FirmConnectionFactory>();
        services.AddSingleton<cmdFirmConnectionCreate>();
        services.AddSingleton<cmdFirmConnectionEdit>();
        services.AddSingleton<cmdFirmConnectionDelete>();
        services.AddSingleton<cmdFirmConnectionConnect>();
        services.AddSingleton<cmdExternalNoteShow>();
        services.ConfigureWritable<KraOptions>("config.json", null, builder.Configuration.GetSection(KraOptions.SectionName));
        services.ConfigureWritable<Favourites>("favourites.json", null, builder.Configuration.GetSection(Favourites.SectionName));

        host = builder.Build();
    }

    public string ContentRoot { get; }

    public StandInServer Server { get; }

    public TestDialogs Dialogs => Get<TestDialogs>();

    public T Get<T>() where T : notnull => host.Services.GetRequiredService<T>();

    /// <summary>
    /// The firm list loaded as the login does, and one firm of it by name.
    /// </summary>
    public async Task<vmFirm> LoadFirm(string name)
    {
        await Get<IFirmService>().LoadFirms();
        return Get<FirmStore>().Firms.Single(f => f.Name == name);
    }

    public void Dispose()
    {
        host.Dispose();
        Server.Stop();
        Directory.Delete(ContentRoot, true);
    }
}

/// <summary>
/// What SVClientService does to reach the server, without its Windows login.
/// </summary>
internal sealed class ServerClientService : IClientService
{
    private readonly TaltatiaSuperVisionConnection connection;
    private readonly INetworkService networkService;

    public ServerClientService(TaltatiaSuperVisionConnection connection, INetworkService networkService)
    {
        this.connection = connection;
        this.networkService = networkService;
    }

    public Task<bool> TryLogIn(vmLogin login) => throw new NotSupportedException();

    public async Task<SuperVisionCommData> Communicate(SuperVisionCommData requestData)
    {
        SuperVisionCommData response;
        try
        {
            response = await Task.Run(() => connection.OpenConnectionAndCommunicate(requestData));
        }
        catch (ApplicationException)
        {
            // A failed link waits for the internet, which the user may cancel.
            await networkService.CheckInternetConnection(true);
            throw;
        }

        if (response.MsgException is not null)
        {
            throw new Exception(response.MsgException.ToString());
        }

        return response;
    }
}

/// <summary>
/// The dialogs the user would answer: each message is recorded and a confirmation gets
/// ConfirmAnswer; an editor is saved when its validation passes.
/// </summary>
internal sealed class TestDialogs : IMessageService, IDisplayService, IEditService, IPopoutService, IWindowFocusService
{
    public bool ConfirmAnswer { get; set; } = true;

    public List<(string Message, MessageType Type)> Messages { get; } = new();

    // No window of another process takes the focus here.
    public event Action<uint>? GotFocus { add { } remove { } }

    private Task<bool> Show(string message, MessageType type)
    {
        Messages.Add((message, type));
        return Task.FromResult(type != MessageType.CONFIRM || ConfirmAnswer);
    }

    public Task<bool> OpenAsync(ModalStore modalStore, string message, MessageType messageType, Exception exception = null) => Show(message, messageType);
    public Task<bool> OpenAsync(ModalStore modalStore, string message, MessageType messageType, string exceptionString) => Show(message, messageType);
    public Task<bool> OpenAsync(string message, MessageType messageType, Exception exception = null) => Show(message, messageType);
    public Task<bool> OpenAsync(string message, MessageType messageType, string exceptionString) => Show(message, messageType);
    public Task<bool> OpenWindowAsync(string message, MessageType messageType, Exception exception = null) => Show(message, messageType);
    public Task<bool> OpenAsync(vmBase displayContent, string title) => Task.FromResult(true);
    public Task<bool> OpenWindowAsync(vmBase displayContent, string title) => Task.FromResult(true);
    public Task<bool> OpenWindowAsync(vmBase editableViewModel, string title, Func<bool> validate) => Task.FromResult(validate());
    public vmWindow<vmConnectionItem> Open(vmConnectionItem connectionItem, string title) => throw new NotSupportedException("Pop-out windows need WPF");

    public void Dispose()
    {
    }
}
